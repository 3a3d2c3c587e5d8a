/*
 * Turns this object about the vertical axis to follow the falling block's rotation plus 90
 * degrees, at most 720 degrees per second, and keeps the last target while no block exists.
 */
using UnityEngine;

public class GameAreaRotater : MonoBehaviour
{
	private Game _game;

	private float _currentRotation;
	private float _targetRotation;

	private void Awake ()
	{
		_game = this.GetComponent<Game>();

		_currentRotation = 90f;
		_targetRotation = 90f;
	}

	private void LateUpdate ()
	{
		if (_game != null)
		{
			if (_game.CurrentBlock != null)
			{
				_targetRotation = _game.CurrentBlock.ReferenceObject.CurrentRotation + 90f;
			}
		}

		_currentRotation = Mathf.MoveTowardsAngle(_currentRotation, _targetRotation, Time.deltaTime * 720f);

		transform.localRotation = Quaternion.AngleAxis(_currentRotation, Vector3.up);
	}
}
