/*
 * A tappable egg that plays an animation, emits one particle and adds one coin on each press.
 * Presses stop paying once count exceeds 50, so each instance gives at most 51 coins.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EggControl : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
	private GameManager gameManager;

	private Animator animator;
	private ParticleSystem particles;

	private int count;

	public void OnPointerDown(PointerEventData eventData) {
		if (count > 50) {
			return;
		}
		animator.SetTrigger("action");
		particles.Emit(1);
		gameManager.SetMoney(1);
		count++;
	}

	public void OnPointerUp(PointerEventData eventData) {
		
	}

	private void Awake() {
		animator = GetComponent<Animator>();
		particles = GetComponentInChildren<ParticleSystem>();

		gameManager = ServiceProvider.GameManager;
	}
}
