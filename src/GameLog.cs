/*
 * On-screen game log with a static API. Awake copies the inspector settings into static fields, so
 * any code can call Add without a reference. Add must not run before Awake, since prefab, parent
 * and scroller are set there. Each entry is a new text object, and the newest line is also written
 * to a single summary box. The list scrolls to the bottom after each entry.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameLog : MonoBehaviour
{
    [SerializeField] Transform contentParent;
    [SerializeField] GameObject textPrefab;
    [SerializeField] int logMaxCount;
    [SerializeField] TMP_Text currentLog;

    [SerializeField]
    bool LogsOn = true;

    static GameObject prefab;
    static Transform parent;
    static ScrollRect scroller;
    static bool canLog;

    static TMP_Text currentLogBox;
    static int logsLimit;
    static bool newMessageAdded;
    static List<TMP_Text> logList = new List<TMP_Text>();

    public static GameLog Instance;
    private void Awake()
    {
        Instance = this;
        parent = contentParent;
        logsLimit = logMaxCount;
        currentLogBox = currentLog;
        canLog = LogsOn;
        prefab = textPrefab;
        scroller = GetComponentInChildren<ScrollRect>();
        StartCoroutine(ScrollToBottom());
    }

    public static void Add(string log)
    {
       

        // With logging off, entries go only to the Unity console.
        if (!canLog)
        {
            Debug.Log(log);
            return;
        }

        GameObject newLog = Instantiate(prefab,parent);
        TMP_Text text = newLog.GetComponent<TMP_Text>();
        currentLogBox.text = log;
       
        logList.Add(text);
        text.text = log;
        newMessageAdded = true;

        // Example: with a limit of 50, the 51st entry destroys the first, leaving 50.
        if (logList.Count> logsLimit)
        {
            Destroy(logList[0].gameObject);
            logList.RemoveAt(0);
        }

        scroller.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Repeats the scroll to the bottom one fixed step after any Add, in addition to the scroll Add
    /// does itself.
    /// </summary>
    IEnumerator ScrollToBottom()
    {
        while (true)
        {
            yield return new WaitForFixedUpdate();
            if (newMessageAdded)
            {
                scroller.verticalNormalizedPosition = 0;
                newMessageAdded = false;
            }
        }
    }
}
