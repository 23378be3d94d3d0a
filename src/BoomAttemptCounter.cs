/*
 * Shows an attempt count as lit bars, plus a marker that is visible only while power is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoomAttemptCounter : MonoBehaviour
{
	[SerializeField
	] private Image[]  bars;
	[SerializeField
	] private GameObject plusGo;

	private bool inited;


	private void Init()
	{
		if( this.inited )
			return;
		this.inited = true;
	}

	public void SetAttemptCounter( int value, bool power )
	{
		this.Init();
		// Clamping keeps the loop inside the bars array: with 4 bars, a value of 6 lights all four
		// and -1 lights none, because every bar is switched off first.
		value = Mathf.Clamp( value, 0, this.bars.Length );
		this.plusGo.SetActive( !power );
		this.DisableEnableBars( this.bars.Length, false );
		if( value > 0 )
			this.DisableEnableBars( value, true );
	}

	private void DisableEnableBars( int count, bool enable )
	{
		for( var i = 0; i < count; i++ )
			this.bars[i].enabled = enable;
	}
}
