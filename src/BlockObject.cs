using UnityEngine;

/// <summary>
/// Drives a falling block: each frame it pushes the block's index and floor to its parts, and it
/// gives up the parts when the block settles.
/// </summary>
public class BlockObject : MonoBehaviour
{
   public Block Block { get; private set; }

   // Virtual game object, parent block's reference transform.
   public BlockPartObject ReferenceObject { get { return blockPartObjects[0, 0]; } }

   // We keep the block parts which are forming the block shape.
   private BlockPartObject[,] blockPartObjects;

   // The distance between block part to center of the ring road.
   private const float Distance = 1.7f;

   // The distance between block parts in Y axis.
   private const float YOffset = 2.5f;

   private Game _game;

   private void Awake()
   {

   }

   public void Initialize(Game game, Block block)
   {
      // Get the block.
      _game = game;
      Block = block;

      // Create block part objects.
      blockPartObjects = new BlockPartObject[block.Width, block.Height];

      // Create to sample block part projection.
      BlockProjection[] blockProjections = new BlockProjection[block.Width];

      for (int w = 0; w < block.Width; w++)
      {
         // Wrapping the column keeps indices inside the ring, so a block that crosses the seam
         // continues from the start.
         int index = GameArea.NormalizeIndex(Block.Index + w);

         for (int h = 0; h < block.Height; h++)
         {
            // Check if the matrix index value is true, then instantiate the actual object according to the block part information.
            if (block.FillInfo[w, h])
            {
               GameObject go = PrefabManager.CreateBlockPart(game, new BlockPart(block.Material), index, Block.CurrentFloor + h);
               BlockPartObject blockPartObject = go.GetComponent<BlockPartObject>();
               blockPartObjects[w, h] = blockPartObject;

               // If it is the first projection look at this index then create projection object.
               if (blockProjections[w] == null)
               {
                  blockProjections[w] = PrefabManager.CreateBlockProjection(game, blockPartObject);
               }
            }
         }
      }
   }

   public void DestroyBlock()
   {
      // Do the fixing animation.
      for (int w = 0; w < Block.Width; w++)
      {
         int index = GameArea.NormalizeIndex(Block.Index + w);

         for (int h = 0; h < Block.Height; h++)
         {
            var blockPartObject = blockPartObjects[w, h];
            if (blockPartObject != null)
            {
               // Instead of destroying object, we set to this block part fixed.
               // Because we want to hold placed projection objects under ring road surface.
               blockPartObject.SetFixed(Block.CurrentFloor + h, index);
            }
         }
      }
      Destroy(gameObject);
   }

   private void LateUpdate()
   {
      // Set the position of block object in every frame by target indeces.
      transform.position = new Vector3(Block.Index, Block.CurrentFloor, 0);

      for (int w = 0; w < Block.Width; w++)
      {
         int index = GameArea.NormalizeIndex(Block.Index + w);

         for (int h = 0; h < Block.Height; h++)
         {
            var blockPartObject = blockPartObjects[w, h];
            if (blockPartObject != null)
            {
               // Floor and index are set every frame; the part restarts its animation only when a
               // value actually changes.
               blockPartObject.SetFloor(Block.CurrentFloor + h);
               blockPartObject.SetPosition(index);
            }
         }
      }
   }
}
