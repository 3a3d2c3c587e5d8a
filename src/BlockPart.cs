/*
 * Wraps the single Material used for one cell of a block.
 */
using UnityEngine;

public class BlockPart
{
    public BlockPart(Material material)
    {
        Material = material;
    }

    public Material Material { get; private set; }
}
