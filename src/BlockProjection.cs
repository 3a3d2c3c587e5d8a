using UnityEngine;

/// <summary>
/// Shows where a falling part will land: the part's target column, placed at the first free floor
/// at that index.
/// </summary>
public class BlockProjection : MonoBehaviour
{
   public MeshRenderer MeshRenderer;

   private Game _game;

   // The block part this projection follows.
   private BlockPartObject _blockPartObject;

   private void Awake()
   {

   }

   public void Initialize(Game game, BlockPartObject blockPartObject)
   {
      _game = game;
      _blockPartObject = blockPartObject;
   }

   private void LateUpdate()
   {
      // Control the parent, destroy the projection if it is needed.
      if (_blockPartObject == null || _blockPartObject.IsFixed)
      {
         Destroy(gameObject);
         return;
      }

      // Follow the parent's target path.
      Vector3 targetY = BlockPartObject.GetYPosition(_blockPartObject.TargetFloor);
      // It follows target values, not the animated ones, so it shows the end position straight
      // away.
      Vector3 circlePosition = BlockPartObject.GetPosition(_blockPartObject.TargetRotation);
      Vector3 targetPosition = circlePosition + targetY;

      // Project on the layer board.
      int layerFloorNo = _game.GameArea.GetAvailableFloorNoAtIndex(_blockPartObject.TargetIndex);
      targetPosition.y = 0;
      // Subtracting -0.05 raises the projection by 0.05 above the floor height.
      targetPosition += BlockPartObject.GetYPosition(layerFloorNo) - new Vector3(0, -0.05f, 0);
      transform.localPosition = targetPosition;

      // Projection rotational animation by calling angle calculated at start - Look to inverse direction.
      // I directed a direction with a quaternion. This has not animation.
      transform.localRotation = Quaternion.AngleAxis(-1f * _blockPartObject.TargetRotation + 90f, Vector3.up);
   }
}
