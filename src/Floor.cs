/*
 * Holds one horizontal ring of block-part slots, sized by Parameters.BlockPartCountInFloor, where
 * a null slot is empty. GameArea writes parts into slots and asks whether a floor is empty, full
 * or partly filled. It also shifts floors down by copying one floor's slots into another and
 * clearing the top one.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Floor
{
    private BlockPart[] _blockParts;


    public Floor()
    {
        _blockParts = new BlockPart[Parameters.BlockPartCountInFloor];
    }

    public bool GotAnyPart
    {
        get
        {
            // Stops at the first occupied slot; an all-null floor returns false.
            for (int i = 0; i < _blockParts.Length; i++)
            {
                if (_blockParts[i] != null)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool CheckIfFloorIsFilled()
    {
        // A floor counts as full only when no slot is null, which is the condition for removing
        // it.
        for (int i = 0; i < _blockParts.Length; i++)
        {
            BlockPart part = _blockParts[i];
            if (part == null)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsEmptyAt(int index)
    {
        return _blockParts[index] == null;
    }

    public void SetBlockPartAt(int index, BlockPart blockPart)
    {
        _blockParts[index] = blockPart;
    }

    public void ClearFloor()
    {
        for (int i = 0; i < _blockParts.Length; i++)
        {
            _blockParts[i] = null;
        }
    }

    public void FillFrom(Floor source)
    {
        for (int i = 0; i < _blockParts.Length; i++)
        {
            // Copies each slot from the source floor, so the source must have at least as many
            // slots; both are built from the same parameter.
            _blockParts[i] = source._blockParts[i];
        }
    }
}
