using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the ModuleLoader scene: lays the registered modules out into the level, keeps the score,
/// colours the items and counts the module ends that each player has passed.
/// </summary>
public class GameControler : MonoBehaviour
{
    public static GameControler instance;

    /// <summary>
    /// Each ModuleSettings adds itself in its Start; the layout takes them out again.
    /// </summary>
    public static List<ModuleSettings> m_ModuleToLoad = new List<ModuleSettings>();

    public GameObject m_FloatingText;
    public float m_ExtraSpeedPerDificulty = 0.5f;
    public float m_Score = 0;

    public Color m_RoseColor = new Color(1f, 0.4f, 0.7f);
    public Color m_BleuColor = new Color(0.2f, 0.5f, 1f);
    public Color m_GrayColor = new Color(0.5f, 0.5f, 0.5f);

    // The modules in the order they were laid out, top to bottom.
    List<ModuleSettings> m_Level = new List<ModuleSettings>();
    int m_EndsPlayerOne = 0;
    int m_EndsPlayerTwo = 0;

    void Awake()
    {
        // Set before any Start, since the items colour themselves through it.
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        // Every Start has run before the first Update, so all modules have registered by now.
        if (m_Level.Count == 0 && m_ModuleToLoad.Count > 0)
        {
            List<ModuleSettings> modules = m_ModuleToLoad.ToList();
            m_ModuleToLoad.Clear();
            LayOut(MenuLoader.m_ProseduralMode ? ProceduralOrder(modules) : modules.OrderBy(m => m.m_SequentialNumber).ToList());
        }
    }

    /// <summary>
    /// Each unused module once, in rising difficulty, at random among equals, with a random
    /// intermodule between two modules.
    /// </summary>
    List<ModuleSettings> ProceduralOrder(List<ModuleSettings> modules)
    {
        List<ModuleSettings> intermodules = modules.Where(m => m.m_IsIntermodule).ToList();
        List<ModuleSettings> order = new List<ModuleSettings>();
        List<ModuleSettings> free = modules.Where(m => !m.m_IsIntermodule && !m.m_IsUsed).ToList();
        while (free.Count > 0)
        {
            int easiest = free.Min(m => m.m_Dificulty);
            List<ModuleSettings> equals = free.Where(m => m.m_Dificulty == easiest).ToList();
            ModuleSettings next = equals[Random.Range(0, equals.Count)];
            next.m_IsUsed = true;
            free.Remove(next);

            if (order.Count > 0 && intermodules.Count > 0)
            {
                order.Add(intermodules[Random.Range(0, intermodules.Count)]);
            }
            order.Add(next);
        }
        return order;
    }

    void LayOut(List<ModuleSettings> order)
    {
        // Downward from this object: each module's top is the previous one's bottom.
        float top = transform.position.y;
        foreach (ModuleSettings module in order)
        {
            Instantiate(module.m_Module, new Vector3(module.m_OffsetX, top, transform.position.z), Quaternion.identity);
            top -= module.m_Height;
            m_Level.Add(module);
        }
    }

    /// <summary>
    /// Grows with the difficulty of the module that the leading player is in.
    /// </summary>
    public float GetExtraSpeed()
    {
        if (m_Level.Count == 0)
        {
            return 0;
        }

        int lead = m_EndsPlayerOne > m_EndsPlayerTwo ? m_EndsPlayerOne : m_EndsPlayerTwo;
        // Past the last module's end, the last module still counts.
        ModuleSettings current = m_Level[lead < m_Level.Count ? lead : m_Level.Count - 1];
        return m_ExtraSpeedPerDificulty * current.m_Dificulty;
    }

    public void SetColor(ObjectColor color, GameObject target)
    {
        Renderer renderer = target.GetComponent<Renderer>();
        // Some targets, such as a launcher drawn by its children, have no renderer of their own.
        if (renderer == null)
        {
            return;
        }

        if (color == ObjectColor.Rose)
        {
            renderer.material.color = m_RoseColor;
        }
        else if (color == ObjectColor.Bleu)
        {
            renderer.material.color = m_BleuColor;
        }
        else
        {
            renderer.material.color = m_GrayColor;
        }
    }

    public void AddScore(float score, Vector3 position)
    {
        m_Score += score;

        if (m_FloatingText != null)
        {
            GameObject text = Instantiate(m_FloatingText, position, Quaternion.identity);
            text.GetComponent<TextMesh>().text = "+" + score;
        }
    }

    /// <summary>
    /// Called as a player reaches a module's end; true once it has passed the level's last module.
    /// </summary>
    public bool OnModuleEnding(bool isPlayerOne)
    {
        int ends = isPlayerOne ? ++m_EndsPlayerOne : ++m_EndsPlayerTwo;
        return m_Level.Count > 0 && ends >= m_Level.Count;
    }
}
