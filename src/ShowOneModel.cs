using System;
using UnityEngine;

/// <summary>
/// Shows one model in a screen (the show effect of ShowEffectUIController): the model object is
/// placed under this object and can be shown or hidden.
/// </summary>
public class ShowOneModel : MonoBehaviour
{
    private GameObject m_model;

    public GameObject model { get { return m_model; } }

    public void SetModel(GameObject model)
    {
        if (m_model != null && m_model != model)
            Destroy(m_model);
        m_model = model;
        if (m_model != null)
        {
            m_model.transform.parent = transform;
            m_model.transform.localPosition = Vector3.zero;
        }
    }

    public void Show(bool show)
    {
        if (m_model != null)
            m_model.SetActive(show);
    }
}
