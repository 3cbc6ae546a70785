/*
 * Holds layout data for one module and adds itself to the controller's static module list when it
 * starts.
 */
using UnityEngine;

public class ModuleSettings : MonoBehaviour {

    public GameObject m_Module;

    public int m_Dificulty = 1;
    public float m_Height = 600;

    public bool m_IsIntermodule = false;

    public float m_OffsetX = 0;

    public int m_SequentialNumber = 0;

    public bool m_IsUsed = false;
    // Use this for initialization
    void Start()
    {
        GameControler.m_ModuleToLoad.Add(this);
    }
}
