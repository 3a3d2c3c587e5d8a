using UnityEngine;

/// <summary>
/// One cell on the ring, animating its angle and height from the previous target to the current
/// one.
/// </summary>
public class BlockPartObject : MonoBehaviour
{
   public MeshRenderer MeshRenderer;

   // The distance between block part to center of the ring road.
   public const float Distance = 1.7f;

   // The distance between block parts in Y axis.
   public const float YOffset = 2.5f;

   public BlockPart BlockPart { get; private set; }
   public int TargetIndex { get { return _targetIndex; } }
   public int TargetFloor { get { return _targetFloor; } }
   public float TargetRotation { get { return _targetRotation; } }

   // Check if the block part is fixed on the board. (For destrcuction animation and projection placement)
   public bool IsFixed { get { return _isFixed; } }
   public float CurrentRotation { get { return _currentRotation; } }

   // The indices keep the block part's old known indices and target path.
   private int _previousIndex;
   private int _previousFloor;
   private int _targetIndex;
   private int _targetFloor;

   // We make rotation animation for rotational movable objects in each update by setting in turn.
   private float _previousRotation;
   private float _currentRotation;
   private float _targetRotation;

   // Timers for smooth lerps.
   private float _timer;
   private float _rotationTimer;
   private float _totalRotationTimer;

   // Mark As a fixed part for destruction animation and projection logic.
   private bool _isFixed;

   private Game _game;

   private void Awake()
   {

   }

   public void Initialize(Game game, BlockPart blockPart, int index, int floor)
   {
      // Register this object into game's objects list.
      _game = game;
      _game.OnBlockPartCreated(gameObject);
      BlockPart = blockPart;
      MeshRenderer.sharedMaterial = BlockPart.Material;

      // Set initial position of block part, without animation.
      SetInitialPosition(floor, index);
   }

   // Set the base positions of Block part without animation before the play.
   private void SetInitialPosition(int floor, int index)
   {
      _targetIndex = index;
      _targetFloor = floor;
      _previousIndex = index;
      _previousFloor = floor;
      // Ring angle = index / parts per floor × 360; with 12 parts, index 3 sits at 90°.
      _currentRotation = (float)_targetIndex / Parameters.BlockPartCountInFloor * 360f;
      _previousRotation = _currentRotation;
      _targetRotation = _currentRotation;

      transform.localPosition = GetPosition(_previousRotation) + GetYPosition(floor);
      // Faces the part toward the centre of the ring; the same formula is used in LateUpdate so
      // the first frame does not jump.
      transform.localRotation = Quaternion.AngleAxis(-1f * _currentRotation + 90f, Vector3.up);
   }

   // Get position with radian and distance.
   public static Vector3 GetPosition(float degree)
   {
      var x = Mathf.Cos(degree * Mathf.Deg2Rad) * Distance;
      var z = Mathf.Sin(degree * Mathf.Deg2Rad) * Distance;

      return new Vector3(x, 0, z);
   }

   public static Vector3 GetYPosition(int floor)
   {
      // Floors are one unit apart, starting at YOffset; floor 0 sits at y = 2.5.
      return new Vector3(0, floor + YOffset, 0);
   }

   public void SetPosition(int index)
   {
      if (_targetIndex != index)
      {
         _previousIndex = _targetIndex;
         _targetIndex = index;

         // Target rotation animation resetting.
         _previousRotation = _currentRotation;
         _targetRotation = (float)_targetIndex / Parameters.BlockPartCountInFloor * 360f;
         _rotationTimer = 0;
         // The rotation length scales with the game tick; if this works out to zero, the lerp
         // factor becomes infinite and clamps straight to the target.
         _totalRotationTimer = _game.GameFrameTime * Parameters.RotationTimeScale;
      }
   }

   public void SetFloor(int floor)
   {
      // If we need to update the floor for animation.
      if (_targetFloor != floor)
      {
         _previousFloor = _targetFloor;
         _targetFloor = floor;
         _timer = 0;
      }
   }

   public void SetFixed(int floor, int index)
   {
      // Set floor's without animation.
      _targetFloor = floor;
      _previousFloor = floor;

      SetPosition(index);
      _isFixed = true;

      // Set myself for creating invisible projection object after my rotation animation.
      gameObject.name = "BlockPart_" + floor + "_" + index;
      // The game is told the part is fixed; BlockProjection destroys its projection once IsFixed
      // is true.
      _game.OnBlockPartObjectIsFixed(this);
   }

   public void SetFixedFloor(int floor)
   {
      gameObject.name = "BlockPart_" + floor + "_" + _targetIndex;

      // Set floors with animation.
      _previousFloor = _targetFloor;
      _targetFloor = floor;
      _timer = 0;
   }

   // LateUpdate makes smooth lerps if LateUpdate is called after the Update is called.
   private void LateUpdate()
   {
      // Control animation timers.
      _timer += Time.deltaTime;
      _rotationTimer += Time.deltaTime;

      // Lerps with angles about rotation animation.
      _currentRotation = Mathf.LerpAngle(_previousRotation, _targetRotation, _rotationTimer * (1f / _totalRotationTimer));

      // Position values for floor up-down animation with lerp method.
      Vector3 previousY = GetYPosition(_previousFloor);
      Vector3 targetY = GetYPosition(_targetFloor);
      float inverseFrameTime = _game.GameFrameInverseTime;
      if(_isFixed)
      {
         // Fixed parts take the destruction-animation speed instead of the game tick speed.
         inverseFrameTime = Parameters.GameFrameDestrcutionAnimationInverseTime;
      }
      Vector3 yPosition = Vector3.Lerp(previousY, targetY, _timer * inverseFrameTime);

      // The position of object with its own angle.
      Vector3 circlePosition = GetPosition(_currentRotation);
      transform.localPosition = circlePosition + yPosition;

      // Rotational animation by calling angle calculated at start - Look to inverse direction.
      // I directed a direction with a quaternion.
      transform.localRotation = Quaternion.AngleAxis(-1f * _currentRotation + 90f, Vector3.up);
   }
}
