/*
 * Title menu that flashes a prompt, 1 s on and 0.5 s off. On the first procedural or sequential
 * button press it records the mode in a static flag and loads the ModuleLoader scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuLoader : MonoBehaviour {
    public static bool m_ProseduralMode = false;
    public static bool m_SceneLoaded = false;

    public GameObject textPrefab;

    // Use this for initialization
    void Start () {
        DontDestroyOnLoad(this);
        textPrefab.SetActive(false);
        StartCoroutine(FlashText());
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The static flag blocks further loads after the first choice. If both buttons are held in
        // one frame, the sequential choice is what the flag keeps.
        if(!m_SceneLoaded)
        {
            if(Input.GetButton("ProceduralP1") || Input.GetButton("ProceduralP2"))
            {
                m_ProseduralMode = true;
                m_SceneLoaded = true;
                Application.LoadLevel("ModuleLoader");
            }

            if (Input.GetButton("SequentialP1") || Input.GetButton("SequentialP2"))
            {
                m_ProseduralMode = false;
                m_SceneLoaded = true;
                Application.LoadLevel("ModuleLoader");
            }
        }
	}

    IEnumerator FlashText()
    {
        textPrefab.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        textPrefab.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(FlashText());
    }
}
