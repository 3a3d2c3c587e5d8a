/*
 * Shows the theme's tower model as a child of this object and animates a swap on a full theme
 * change. Update plays the swap in two stages. First the old tower moves down by AnimationDistance
 * while turning by AnimationRotation. Then it is replaced by the new theme's tower, which rises
 * from that offset back to the start. IsThemeChangeActive reports whether the swap is still
 * running.
 */
using UnityEngine;

public class Tower : MonoBehaviour, IThemeListener
{
    public AnimationCurve StageAnimationCurve;
    public float AnimationStageDuration = 1F;
    public float AnimationDistance = 10F;
    public float AnimationRotation = 360F;

    private Transform towerTransform;

    private bool isAnimationActive;
    private bool isFirstStage;
    private float stageStartTime;

    void Start()
    {
        ThemeManager.Instance.RegisterThemeListener(this);
        DeleteChildren();
        towerTransform = CreateTower(ThemeManager.Instance.GetTowerPrefab());
    }

    void OnDestroy()
    {
        ThemeManager.Instance.UnregisterThemeListener(this);
    }

    void Update()
    {
        if (!isAnimationActive)
        {
            return;
        }

        // Stage one runs the position from 0 to -distance; stage two starts at -distance and
        // climbs back to 0. The rotation angle follows the same pattern.
        int positionMultiplier = isFirstStage ? -1 : +1;
        int positionShifter = isFirstStage ? 0 : -1;
        float through = (Time.time - stageStartTime) / AnimationStageDuration;
        // The curve shapes the motion; a stage ends only once the curve's value reaches 1, so a
        // curve that never reaches 1 keeps the stage running.
        float nextRatio = StageAnimationCurve.Evaluate(through);
        nextRatio = Mathf.Min(nextRatio, 1f);

        Vector3 nextPosition = new Vector3(0, positionShifter * AnimationDistance + positionMultiplier * AnimationDistance * nextRatio, 0);
        towerTransform.localPosition = nextPosition;

        Quaternion nextRotation = Quaternion.Euler(0, positionShifter * AnimationRotation + positionMultiplier * AnimationRotation * nextRatio, 0);
        towerTransform.localRotation = nextRotation;

        if (nextRatio == 1f)
        {
            if (isFirstStage)
            {
                isFirstStage = false;
                stageStartTime = Time.time;
                // The new tower takes the old one's final pose, so the swap shows no jump.
                DeleteChildren();
                towerTransform = CreateTower(ThemeManager.Instance.GetTowerPrefab());
                towerTransform.localPosition = nextPosition;
                towerTransform.localRotation = nextRotation;
            }
            else
            {
                isAnimationActive = false;
            }
        }
    }

    public void ApplyThemeChange(ThemeSet themeSet, bool onlyBackground)
    {
        if (onlyBackground)
        {
            return;
        }

        // A new full change restarts from stage one, even during a running swap.
        isAnimationActive = true;
        isFirstStage = true;
        stageStartTime = Time.time;
    }

    public bool IsThemeChangeActive()
    {
        return isAnimationActive;
    }

    private Transform CreateTower(Transform prefab)
    {
        GameObject towerObject = Instantiate(prefab.gameObject);
        Transform towerTransform = towerObject.transform;
        towerTransform.SetParent(transform);
        towerTransform.localScale = Vector3.one;
        towerTransform.localRotation = Quaternion.identity;
        towerTransform.localPosition = Vector3.zero;

        return towerTransform;
    }

    private void DeleteChildren()
    {

        // Destroy is deferred to the end of the frame, so the child count and indexes stay stable
        // through the loop.
        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
