/*
 * Holds the prefabs for blocks, block parts, projections and floor-destroy particles. It builds
 * game objects from them through static methods that read the current Instance. The block-part
 * prefab comes from ThemeManager and is swapped on a full theme change. Parts created after a swap
 * use the new theme, while existing parts keep theirs.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour, IThemeListener
{
    #region Statics

    public static PrefabManager Instance { get; private set; }

    #endregion

    public GameObject Block;
    public GameObject BlockPart;
    public GameObject BlockProjection_8;
    public GameObject BlockProjection_10;
    public GameObject FloorDestroyParticle;

    void Awake()
    {
        // The last PrefabManager to wake becomes Instance, which every static Create method reads.
        Instance = this;
    }

    void Start()
    {
        ThemeManager.Instance.RegisterThemeListener(this);

        BlockPart = ThemeManager.Instance.GetBlockPrefab().gameObject;
    }

    void OnDestroy()
    {
        // Only the current instance clears the static reference and unregisters, so destroying a
        // replaced instance leaves the active one in place.
        if (Instance == this)
        {
            Instance = null;
            ThemeManager.Instance.UnregisterThemeListener(this);
        }
    }

    public void ApplyThemeChange(ThemeSet themeSet, bool onlyBackground)    
    {
        // A background-only change keeps the block-part prefab.
        if (onlyBackground)
        {
            return;
        }

        BlockPart = ThemeManager.Instance.GetBlockPrefab().gameObject;
    }

    public bool IsThemeChangeActive()
    {
        // Always false: the prefab swap finishes at once.
        return false;
    }

    public static BlockObject CreateBlock(Game game, Block block)
    {
        GameObject blockGameObject = Instantiate(Instance.Block);
        BlockObject blockObject = blockGameObject.GetComponent<BlockObject>();
        blockObject.Initialize(game, block);
        return blockObject;
    }

    public static GameObject CreateBlockPart(Game game, BlockPart blockPart, int index, int floor)
    {
        // Parts are parented to the game's transform, so they move with it.
        GameObject blockPartGameObject = Instantiate(Instance.BlockPart, game.transform);
        BlockPartObject blockPartObject = blockPartGameObject.GetComponent<BlockPartObject>();
        blockPartObject.Initialize(game, blockPart, index, floor);
        return blockPartGameObject;
    }

    public static BlockProjection CreateBlockProjection(Game game, BlockPartObject blockPartObject)
    {
        // A ring of 8 slots uses the 8-slot projection; any other size uses the 10-slot one.
        GameObject prefab = (Parameters.BlockPartCountInFloor == 8) ? Instance.BlockProjection_8 : Instance.BlockProjection_10;
        GameObject projectionGameObject = Instantiate(prefab, game.transform);
        BlockProjection blockProjection = projectionGameObject.GetComponent<BlockProjection>();
        blockProjection.Initialize(game, blockPartObject);
        return blockProjection;
    }

    public static GameObject CreateFloorDestroyParticle(Game game, int floor)
    {
        GameObject floorDestroyParticle = Instantiate(Instance.FloorDestroyParticle, game.transform);
        // The particle sits at the floor's height, as a block part on that floor does.
        floorDestroyParticle.transform.localPosition = new Vector3(0f, floor + BlockPartObject.YOffset, 0f);
        return floorDestroyParticle;
    }
}
