/*
 * Turns selection changes on the child toggles into a single OnChange event that carries the
 * group's first active toggle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BetterToggleGroup : ToggleGroup
{
	public delegate void ChangedEventHandler( Toggle newActive );
	
	public event ChangedEventHandler OnChange;
	
	public void Start()
	{
		// Only toggles already under the group when Start runs get a listener.
		var toggles = this.transform.GetComponentsInChildren<Toggle>();
		foreach( var toggle in toggles )
		{
			toggle.onValueChanged.AddListener( isSelected =>
			{
				// Deselection events are ignored, so switching from one toggle to another raises
				// OnChange only once.
				if( !isSelected )
					return;
				
				var active = this.Active();
				if( active != null )
					this.DoOnChange( active );
			} );
		}
	}
	
	public Toggle Active()
	{
		return this.ActiveToggles().FirstOrDefault();
	}

	protected virtual void DoOnChange( Toggle newactive )
	{
		var handler = this.OnChange;
		if( handler != null )
			handler( newactive );
	}
}
