/*
 * Collects, in the order added, the floor numbers removed in one destruction pass, so GameArea can
 * shift floors and listeners can read which levels went.
 */
using System.Collections.Generic;

public class FloorDestructionData
{
    private List<int> _destroyedFloors;

    public FloorDestructionData()
    {
        _destroyedFloors = new List<int>();
    }

    public void AddDestroyedFloor(int floorNo)
    {
        _destroyedFloors.Add(floorNo);
    }

    public int GetFloorLevel(int index)
    {
        return _destroyedFloors[index];
    }

    public int DestroyedFloorCount
    {
        get { return _destroyedFloors.Count; }
    }
}
