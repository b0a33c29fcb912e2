/*
 * Runs the game's per-frame loop from one scene instance. Update calls the MyUpdate delegates,
 * decays the kill combo, ends any slow-motion that has run out, then steps every TimeAction.
 * Timers drive the object pool: PutObject queues a timer whose expiry callback deactivates the
 * object and returns it to a queue keyed by object name. GetObject dequeues from that queue and
 * instantiates more when it is empty. The UIFUNCTION methods are button handlers for scene
 * loading, pausing and quitting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using UnityEngine.Serialization;
/// <summary>
/// While Time.time is before BeginTime + DurationTime, action runs once per RunTimingAction call.
/// At expiry KillAction runs once and the entry is dropped. For example, a timer made at t=10 with
/// duration 2 runs action every frame until 12, then KillAction.
/// </summary>
public class TimeAction
{
    //计时器
    public float BeginTime;
    public float DurationTime;
    public UnityAction action;
    public UnityAction KillAction;
    public bool Kill;
    public TimeAction(float DurationTime,UnityAction action=null, UnityAction KillAction =null)
    {
        this.DurationTime = DurationTime;
        this.action = action;
        this.KillAction = KillAction;
        Kill = false;
        this.BeginTime = Time.time;
    }
    /// <summary>
    /// Compares fields rather than references, so it finds a timer equal to aim even when aim is a
    /// different instance.
    /// </summary>
    public bool Contains(TimeAction t)
    {
        if(t.BeginTime==BeginTime&&t.DurationTime==DurationTime&&t.action==action&&t.KillAction==KillAction)
        {return true;}
        return false;
    }
    /// <summary>
    /// A killed timer is removed on the next step without running KillAction. The flag is read only
    /// before expiry, so past expiry KillAction still runs.
    /// </summary>
    public bool KillTimeAction()
    {
        return this.Kill = true;
    }
    public float SetDurationTime(float value)
    {
        this.DurationTime = value;
        return DurationTime;
    }
    /// <summary>
    /// Returns 0 at creation and 1 at expiry. Values go above 1 if it is read after the timer is
    /// due, and a zero duration divides by zero.
    /// </summary>
    public float GetRunPercent()
    {
        return (Time.time - BeginTime) /DurationTime;
    }
}
public class GameCenter : MonoBehaviour
{
    public static GameCenter instance;
    public int targetFrameRate=60;   //帧数设置

    public UnityAction MyUpdate;  //当前的Update方法列表
    public List<GameObject> UI_Init;

    private List<TimeAction> AllTimeAction = new List<TimeAction>();
    private Dictionary<string, GameObject> UI_All;

    public CardUI Card_UI;
    public SpawnMap spawnmap;
    bool Pause;
    private void Set_Frame()
    {
        Application.targetFrameRate = targetFrameRate;
    }
    public void Shake_Camera()
    {
        Vector3 Shake = new Vector3(1f, 1f, 1f);
        Vector3 Shake2 = new Vector3(0.2f, 0.05f, 1f);
    }
    void Awake()
    {
        instance = this;
        Set_Frame();
        InitInputSystem();
        // Each preset object goes through PutObject with no delay. Its zero-length timer expires
        // on the first RunTimingAction and the object is then pooled.
        foreach (var T in PrePrefabs)
        {
            PutObject(T);
        }
        UI_All = new Dictionary<string, GameObject>();
        foreach (var T in UI_Init)
        {
            UI_All.Add(T.name, T);
        }

    }
    public int CatchPlayerCount;
    private TMP_Text UI_CatchPlayerCount;
    private float MomentKillTimeReduceCD;
    private int momentkill;
    private int MomentKillAdd;
    public int MomentKillExtra;
    public void UI_F_AddPlayerCount()
    {
        // The text component is cached on first use, so the scene must hold a UI_Init entry named
        // "CatchPlayerCount".
        if (UI_CatchPlayerCount == null)
        {
            UI_CatchPlayerCount = UI_All["CatchPlayerCount"].GetComponent<TMP_Text>();
        }
        CatchPlayerCount += 1;
        UI_CatchPlayerCount.text = $"{CatchPlayerCount}";
    }
    private float begintime;
    private float lagoktime;
    void Start()
    {
        begintime = Time.time;
    }
    void InitInputSystem()
    {
    }
    public TimeAction AddTimingAction(float time, UnityAction action = null, UnityAction Killaction = null)
    {
        TimeAction TA = new TimeAction(time, action, Killaction);
        AllTimeAction.Add(TA);
        return TA;
    }
    /// <summary>
    /// 搜寻计时事件
    /// </summary>
    /// <param name="aim"></param>
    /// <returns></returns>
    public TimeAction SearchTimingAction(TimeAction aim)
    {
        foreach (var timer in AllTimeAction)
        {
            if (timer.Contains(aim))
            {
                return timer;
            }
        }
        return null;
    }
    public void RemoveTimingAction(TimeAction aim)
    {
        AllTimeAction.Remove(aim);
    }
    public void AddTimingAction(TimeAction timeaction)
    {
        AllTimeAction.Add(timeaction);
    }
    public void RunTimingAction()
    {
        // Stepping i back after RemoveAt keeps the next entry from being skipped. Timers added by
        // callbacks during the loop are reached in the same pass.
        for (int i = 0; i < AllTimeAction.Count; i++)
        {
            if (Time.time < AllTimeAction[i].BeginTime + AllTimeAction[i].DurationTime)
            {
                if (AllTimeAction[i].Kill)
                {
                    AllTimeAction.RemoveAt(i);
                    i--;
                    continue;
                }
                if (AllTimeAction[i].action != null)
                    AllTimeAction[i].action.Invoke();
            }
            else
            {
                if (AllTimeAction[i].KillAction != null)
                    AllTimeAction[i].KillAction.Invoke();
                AllTimeAction.RemoveAt(i);
                i--;
            }
        }
    }
    void Update()
    {
        if (MyUpdate != null && MyUpdate.GetInvocationList().Length != 0)
        {
            MyUpdate();
        }
        if (MomentKill > 0)
        {
            // The setter sets this cooldown to 0.5 seconds ahead, and only the setter does. After
            // half a second with no kill, the combo therefore drops by one every frame until it
            // reaches 0, and then the thresholds start over.
            if (Time.time >= MomentKillTimeReduceCD)
                momentkill = Mathf.Clamp(momentkill - 1, 0, 100);
            if (momentkill == 0) MomentKillAdd = 0;
        }
        // Runs every unpaused frame once the slowdown is over, forcing timeScale back to 1.
        // Time.time is scaled, so a Lagframe(0.2, 0.2) slowdown lasts about one real second.
        if (Time.time >= lagoktime)
        {
            if (!Pause)
            {lagstop = true;
            Time.timeScale = 1;}
            

        }

        RunTimingAction();
    }
    public int MomentKill
    {
        get { return momentkill; }
        set
        {
            momentkill = value;
            // Thresholds rise by 3 after each hit and are never lowered here. With MomentKillExtra
            // at 0, combo 3 matches the third branch (3+0), making the add 3. Then 6 matches 3+3
            // and 9 matches 3+6, so each step of three gives the 0.1 slowdown. The first branch
            // fires only if the combo skips a multiple of 3.
            if (MomentKill == 9 + MomentKillAdd + MomentKillExtra)
            {
                Lagframe(0.2f, 0.2f);
                MomentKillAdd += 3;
            }
            else if (MomentKill == 6 + MomentKillAdd + MomentKillExtra)
            {
                Lagframe(0.1f, 0.2f);
                MomentKillAdd += 3;
            }
            else if (MomentKill == 3 + MomentKillAdd + MomentKillExtra)
            {
                Lagframe(0.1f, 0.2f);
                MomentKillAdd += 3;
            }
            if (MomentKill > MaxCombo)
            {
                MaxCombo = MomentKill;
            }
            MomentKillTimeReduceCD = Time.time + 0.5f;
        }
    }

    public void Lagframe(float time, float frame)
    {
        // lagoktime is compared with scaled Time.time in Update, so the real duration is time
        // divided by frame.
        lagoktime = Time.time + time;
        lagstop = false;
        Time.timeScale = frame;
    }
    private int MaxCombo;
    public bool GamePass;
    #region UIFUNCTION
    public void UIFUNCTION_GotoPelbevexSpace()
    {
        Application.OpenURL("https://space.example/creator");
    }
    public void UIFUNCTION_NextLevel()
    {
        // The scene name must be "prefix_number". "Level_3" loads "Level_4". A name with no
        // underscore or a non-numeric suffix throws.
        string[] s = SceneManager.GetActiveScene().name.Split("_");
        instance = null;
        int LevelInt = int.Parse(s[1])+1;
        SceneManager.LoadScene($"{s[0]}_{LevelInt}");
    }
    public void UIFUNCTION_GotoMenu()
    {
        AllTimeAction.Clear();
        SceneManager.LoadScene("Menu");

    }
    public void UIFUNCTION_GameRestart()
    {
        Destroy(instance);
        AllTimeAction.Clear();
        instance = null;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public GameObject GetUI(string name)
    {
        return UI_All[name];
    }
    public void UIFUNCTION_QuitGame()
    {
        Application.Quit();
    }
    public void UIFUNCTION_GameOver()
    {
        SceneManager.LoadScene("GamePass");
    }
    public void UIFUNCTION_Continue()
    {
        Time.timeScale = 1;
        Pause = false;
    }
    public void UIFUNCTION_Complete()
    {
        Card_UI.ReSetKill();
        spawnmap.BeginSpawn(spawnmap.NowLevel+1);

    }
    /// <summary>
    /// Ignored once GamePass is set. The Pause flag stops Update from resetting timeScale to 1
    /// while paused.
    /// </summary>
    public void UIFUNCTION_Pause()
    {
        if(!GamePass)
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
                Pause = false;
            }
        else
        {
            Time.timeScale = 0;
                Pause = true;
            }
    }
    #endregion
    #region Pool
    public List<GameObject> PrePrefabs;
    public Transform PoolTransform;
    [SerializeField]
    private int PoolObjMaxCount;
    /// <summary>
    /// Queues are keyed by GameObject.name, which is why Preload renames clones to drop Unity's
    /// "(Clone)" suffix.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> pool = new Dictionary<string, Queue<GameObject>>();
    public GameObject GetObject_Path(string PathName, Vector3 position, Quaternion rotation)
    {
        return GetObject(Resources.Load<GameObject>(PathName), position, rotation);
    }
    public GameObject GetObject_Preload_Name(string name, Vector3 position, Quaternion rotation)
    {
        // Does not create entries. It throws if name was never pooled or its queue is empty.
        GameObject return_object = pool[name].Dequeue();
        return_object.SetActive(true);
        return_object.transform.position = position;
        return_object.transform.rotation = rotation;
        return return_object;
    }
    /// <summary>
    /// 取得一个被回收的对象
    /// </summary>
    /// <param name="go"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <returns></returns>
    public GameObject GetObject(GameObject go, Vector3 position, Quaternion rotation)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        if (pool[go.name].Count == 0)
            Preload(go, 1);
        GameObject return_object = pool[go.name].Dequeue();
        return_object.SetActive(true);
        return_object.transform.position = position;
        return_object.transform.rotation = rotation;
        return return_object;
    }
    /// <summary>
    /// 放入一个对象,并且带有放入时的事件
    /// </summary>
    /// <param name="go"></param>
    /// <param name="t"></param>
    /// <param name="action"></param>
    public void PutObject(GameObject go, float t = 0f, UnityAction action = null)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        // When the queue already holds PoolObjMaxCount objects, the object is destroyed after t
        // seconds instead of being pooled.
        if (pool[go.name].Count >= PoolObjMaxCount)
        {
            Destroy(go, t);
            Debug.Log("物体大于最大个数");
        }
        else
        {
            AddTimingAction(t, null, () =>
            {
                ExecutePut(go, t, action);
            });
        }

    }
    private void ExecutePut(GameObject go, float t = 0f, UnityAction action = null)
    {
        // An object already disabled is skipped. This keeps it from being enqueued twice when
        // PutObject is called again before its first timer expires.
        if (go.activeSelf)
        {
            if (action != null)
                action.Invoke();

            go.transform.SetParent(PoolTransform);
            go.SetActive(false);
            pool[go.name].Enqueue(go);
        }
    }
    /// <summary>
    /// 预定义对象池
    /// </summary>
    /// <param name="go"></param>
    /// <param name="number"></param>
    public void Preload(GameObject go, int number)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        for (int i = 0; i < number; i++)
        {
            GameObject preload = Instantiate(go);
            preload.name = go.name;
            preload.SetActive(false);
            preload.transform.SetParent(PoolTransform);
            pool[go.name].Enqueue(preload);
        }
    }
    #endregion
    private bool lagstop=true;
}
