/*
 * Builds a level's cards from a MapType pattern, moves them into place with DOTween and keeps each
 * card shown or hidden depending on whether something covers it. BeginSpawn fills AllCards.
 * RemoveCard and AddCard change that list and then rerun CheckHide, and an empty list ends the
 * level as complete. UIDisturbance spins every card around the origin for five seconds and then
 * sends the cards back to their old positions in shuffled order. A coroutine keeps up to four
 * sheep on screen.
 */
using System.Collections;
using System.Collections.Generic;
using Animancer;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;


public class SpawnMap : MonoBehaviour
{
    public List<卡片> CardPool_Pre;
    /// <summary>
    /// Built in BeginSpawn from CardPool_Pre, keyed by each prefab's object name, so AddCard can
    /// find a prefab by a card's name; two prefabs with the same name would make Dictionary.Add
    /// throw.
    /// </summary>
    private Dictionary<string, 卡片> CardPool;
    public GameObject Card;
    [FormerlySerializedAs("Player")] public GameObject Sheep;
    public int NowLevel;
    /// <summary>
    /// Cards still on the board; when it becomes empty, RemoveCard reports the level complete.
    /// </summary>
    private List<卡片> AllCards = new List<卡片>();
    private List<Sheep> AllSheep = new List<Sheep>();
    /// <summary>
    /// Positions saved when a shuffle starts; they are used up when it ends.
    /// </summary>
    private List<Vector3> Poses = new List<Vector3>();
    private Vector3 scale;
    /// <summary>
    /// Raised by one for each shuffle, and a shuffle runs only while it is 0 or less, so starting
    /// from 0 allows a single shuffle; Disturbance_CanUse blocks a new shuffle while one is
    /// running.
    /// </summary>
    public int Disturbance_CanUse_Count;
    private bool Disturbance_CanUse = true;

    void Start()
    {
        BeginSpawn(this.NowLevel);

        StartCoroutine(SpawnSheep());
    }

    IEnumerator SpawnSheep()
    {
      
            while (true)
            {
                // At most four sheep; ReduceASheep frees a slot for another.
                if (AllSheep.Count < 4)
                {
                    AllSheep.Add(Instantiate(Sheep,
                        new Vector3(Random.Range(0, 2) == 1 ? 3.47f : -3.47f,
                            Random.Range(-2.36f, 5.69f), -3f), Quaternion.identity).GetComponent<Sheep>());
                    AllSheep[AllSheep.Count - 1].AddLayer(6);
                }

                // The integer Random.Range excludes its maximum, so the wait is 1 to 6 whole
                // seconds.
                yield return new WaitForSeconds(Random.Range(1, 7));
            }

        
    }


    public void ReduceASheep(Sheep p)
    {
        AllSheep.Remove(p);
    }


    public void BeginSpawn(int level = 0)
    {
        var d = new MapType();

        // A level past the last pattern ends the game and spawns nothing.
        if (level > d.AllSpawnType.Count - 1)
        {

            GameCenter.instance.UIFUNCTION_GameOver();

            return;
        }

        NowLevel = level;
        CardPool = new Dictionary<string, 卡片>();
        foreach (var p in CardPool_Pre)
        {
            CardPool.Add(p.M_gameobject().name, p);
        }

        // Each triple uses one random prefab, so every card face appears a multiple of three
        // times; for example, a 12-tile pattern gives 4 triples and 12 cards.
        var CardNums = d.AllSpawnType[level].Count / 3;

        var AllCardGameObject = new List<GameObject>();
        for (int i = 0; i < CardNums; i++)
        {
            var index = Random.Range(0, CardPool_Pre.Count);
            var can = false;
            if (Random.Range(0, 10000) == 1)
            {
                can = true;
            }

            for (int E = 0; E < 3; E++)
            {
                AllCardGameObject.Add(CardPool_Pre[index].M_gameobject());
            }
        }

        // Choice 0 drops cards straight down from y = 10 above their tile; choice 1 starts them
        // far off to the sides.
        var FirstPosType = Random.Range(0, 2);

        foreach (var tile in d.AllSpawnType[level])
        {
            // Takes a random card that is still left and then removes it, so each prepared card
            // lands on exactly one tile in random order.
            var index = Random.Range(0, (AllCardGameObject.Count));

            AllCards.Add(Instantiate(AllCardGameObject[index]).GetComponent<卡片>());
            if (FirstPosType == 0)
            {
                AllCards[AllCards.Count - 1].M_transform().position =
                    new Vector3(tile.OffsetPos.x, 10, tile.OffsetPos.z);
            }
            else if (FirstPosType == 1)
            {
                AllCards[AllCards.Count - 1].M_transform().position =
                    new Vector3(Random.Range(5, 6) * Mathf.Sign(Random.Range(-1, 1)),
                        Random.Range(10, 12) * Mathf.Sign(Random.Range(-1, 1)), tile.OffsetPos.z);
            }

            AllCards[AllCards.Count - 1].M_transform().DOMove(tile.OffsetPos, 0.3f);
            // Removing "(Clone)" keeps the names equal to the CardPool keys that AddCard looks up.
            AllCards[AllCards.Count - 1].name = AllCards[AllCards.Count - 1].name.Replace("(Clone)", "");
            AllCardGameObject.RemoveAt(index);
        }
        // Waits 0.3 seconds, the length of the spawn DOMove, so covering is checked with cards in
        // their final positions.
        GameCenter.instance.AddTimingAction(0.3f, null, () =>
        {
            CheckHide();
        });
    }

    public void RemoveCard(卡片 card)
    {
        AllCards.Remove(card);
        // Taking a card away can uncover the cards beneath it.
        CheckHide();
        if (AllCards.Count <= 0)
        {
            GameCenter.instance.UIFUNCTION_Complete();
        }
    }

    public void AddCard(string cardname, Vector3 beginpos, Vector3 pos)
    {
        AllCards.Add(Instantiate(CardPool[cardname]));
        AllCards[AllCards.Count - 1].M_gameobject().name = AllCards[AllCards.Count - 1].M_gameobject().name
            .Replace("(Clone)", "");
        AllCards[AllCards.Count - 1].M_transform().position = beginpos;
        // CheckHide runs only after the 0.1 second move ends, so the covering test uses the card's
        // final position.
        AllCards[AllCards.Count - 1].M_transform().DOMove(pos, 0.1f).OnComplete(() => { CheckHide(); });
    }

    //打乱
    public void UIDisturbance()
    {
        if (Disturbance_CanUse && Disturbance_CanUse_Count <= 0)
        {
            Disturbance_CanUse = false;
            foreach (var p in AllCards)
            {
                p.M_gameobject().layer = 4;
                p.Move_Speed = Random.Range(6, 10);
                p.Rotate_Speed = Random.Range(6, 10);
                p.Rotate_R = Random.Range(1f, 1.3f);
                Poses.Add(p.M_transform().position);
            }

            // Runs for 5 seconds. Up to 20% of the run, the target radius shrinks by 0.5 and the
            // speed is lowered by 2. Up to 50%, the base radius is used with the lower speed.
            // After that, the speed is normal and the radius grows by 0.6.
            var run = GameCenter.instance.AddTimingAction(5f, null, null);
            run.action = () =>
            {
                float addspeed = -2;
                float addr = 0;
                if (run.GetRunPercent() < 0.2f)
                {
                    addr = -0.5f;
                }
                else if (run.GetRunPercent() < 0.5f)
                {
                    addspeed = -2;
                    addr = 0;
                }
                else
                {
                    addspeed = 0;
                    addr = 0.6f;
                }

                foreach (var p in AllCards)
                {
                    p.M_transform().RotateAround(Vector3.zero, Vector3.forward, p.Rotate_Speed + addspeed);
                    var Dir = p.M_transform().position.normalized;
                    Dir.z = p.M_transform().position.z;
                    // Compares squared distance with squared radius. For example, with Rotate_R
                    // 1.2 in the first phase, the target is 0.7 and bb is 0.49, so a card moves
                    // inward while rr is above 0.59 and outward while it is below 0.39.
                    var rr = Vector3.SqrMagnitude(p.M_transform().position);
                    var bb = (p.Rotate_R + addr) * (p.Rotate_R + addr);
                    if (rr > bb + 0.1f)
                    {
                        p.M_transform().position -= Dir * Time.deltaTime * (p.Move_Speed + addspeed);
                    }
                    else if (rr < bb - 0.1f)
                    {
                        p.M_transform().position = Vector3.Lerp(p.M_transform().position,
                            p.M_transform().position + Dir * Time.deltaTime * (p.Move_Speed + addspeed), 0.2f);
                    }
                }
            };

            run.KillAction = () =>
            {
                foreach (var p in AllCards)
                {
                    // Each card takes a random saved position, and that position is then removed
                    // so no two cards share one.
                    var index = Random.Range(0, Poses.Count);
                    p.M_transform().DOMove(Poses[index], 0.3f);
                    p.M_transform().DORotateQuaternion(Quaternion.identity, 0.3f);
                    Poses.RemoveAt(index);
                }

                // Waits 0.31 seconds, just past the 0.3 second tweens, before checking covering
                // again and allowing another shuffle.
                GameCenter.instance.AddTimingAction(0.31f, null, () =>
                {
                    CheckHide();
                    Disturbance_CanUse = true;
                });
            };
            Disturbance_CanUse_Count++;
            GameCenter.instance.GetUI("打乱").GetComponent<UnityEngine.UI.Image>().color = Color.gray;
        }
    }

    public void CheckHide()
    {
        foreach (var p in AllCards)
        {
            // A card whose ray along Vector3.back hits a collider is hidden; otherwise it is
            // shown.
            var ray =
                MyTools.CreateOffsetRaycast3D(p.M_transform().position, Vector3.back, 200,
                    24, true);
            if (ray.collider)
            {
                p.Hide();
            }
            else
            {
                p.Show();
            }
        }
    }
}
