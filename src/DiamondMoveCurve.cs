/*
 * Flies a copy of a diamond sprite from its place to a target object along two eased legs, then
 * removes the copy and this component. Begin builds both curves, asks the open AchievementPanel
 * for the copy and starts UpdateCurves on a shared coroutine runner. Each frame UpdateCurves calls
 * UpdatePos, which advances the current curve and moves on to the next one once it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiamondMoveCurve : MonoBehaviour
{

    public UnityEngine.GameObject m_endObj;

    UnityEngine.Vector3 m_startPos;
    UnityEngine.Vector3 m_endPos;

    UnityEngine.GameObject m_newDia;
    UnityEngine.GameObject m_dia;

    ComplexCurve m_tickingCurves;

    const float SecontCurveTime = 1.3f;

    const float Radius = 0.8f;
    const float Radius_up = 0.5f;

    const float TotalCurveTime = 1f;
    const float FirstCurveTime = 0.5f;
    const float SecondCurveTime = 0.5f;

    int m_curCurveIndex = 0;
    List<ComplexCurve> allCurves = new List<ComplexCurve>();

    public void Begin()
    {
        AchievementPanel achiPanel = Common.UIManager.Instance.FindUISceneByType<AchievementPanel>(false);

        // The bend point lies in a random direction 0.24 to 0.4 units from the start: the random
        // length 0.6 to 1 times Radius 0.8 times Radius_up 0.5, e.g. 1 × 0.8 × 0.5 = 0.4.
        Vector2 dirVec = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(0.6f, 1f);

        m_dia = transform.FindChild("DiamdFrame/DiamdSp").gameObject;
        m_startPos = m_dia.transform.position;
        m_endPos = m_endObj.transform.position;
        Vector3 up = m_startPos + new Vector3(dirVec.x * Radius * Radius_up, dirVec.y * Radius * Radius_up);

        allCurves.Add(new ComplexCurve(0.5f, m_startPos, up, ComplexCurve.iTweenType.easeOutCubic, ComplexCurve.iTweenType.easeInCubic));
        allCurves.Add(new ComplexCurve(0.5f, up, m_endPos, ComplexCurve.iTweenType.easeOutCubic, ComplexCurve.iTweenType.easeInCubic));

        this.m_newDia = achiPanel.CopyDiamondGameObject(m_startPos);
        m_curCurveIndex = 0;

        Common.Root.coro.StartCoroutine(this.UpdateCurves());
    }

    /// <summary>
    /// Returns true on frames where no position was set: the first call, when no curve is ticking
    /// yet, and any frame where the current curve reports it has finished and the index moves on.
    /// </summary>
    bool UpdatePos(float deltaTime)
    {
        bool needNext = true;

        if (m_tickingCurves != null)
        {
            Vector3? newPos = m_tickingCurves.UpdateCurvePosByDeltaTime(deltaTime);

            if (newPos.HasValue)
            {
                this.m_newDia.transform.position = newPos.Value;
                needNext = false;
            }
            else
            {
                ++m_curCurveIndex;
                needNext = true;
            }
        }

        if (needNext)
        {
            if (m_curCurveIndex < allCurves.Count)
            {
                m_tickingCurves = allCurves[m_curCurveIndex];
            }
            else
            {
                m_tickingCurves = null;
            }
        }

        return needNext;
    }

    IEnumerator UpdateCurves()
    {
        float beiginTime = 0;

        yield return new WaitForEndOfFrame();

        while (beiginTime < TotalCurveTime)
        {
            beiginTime += Time.deltaTime;

            AchievementPanel achiPanel = Common.UIManager.Instance.FindUISceneByType<AchievementPanel>(false);
            // If the achievement panel is gone, the coroutine stops here without the cleanup
            // below.
            if (achiPanel == null)
            {
                yield break;
            }


            // Switching frames are taken back off the one-second budget so they don't count as
            // travel; once the index reaches 2, both legs are done and the loop ends.
            if (UpdatePos(Time.deltaTime))
            {
                if (m_curCurveIndex == 2)
                {
                    break;
                }
                beiginTime -= Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();
        }

        allCurves.Clear();
        m_tickingCurves = null;

        Destroy(this.m_newDia);
        Destroy(this);
        yield break;
    }
}
