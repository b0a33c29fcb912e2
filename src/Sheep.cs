/*
 * Drives a sheep that wanders, eats board cards and merges with other sheep. While Gesture is
 * false, Update picks walking, eating or idling at random. Each choice sets Gesture and schedules
 * a GameCenter timer whose end clears it again, unless the sheep has started running. PUBLIC_Step
 * moves the sheep along dire, and touching another sheep while walking folds this sheep into it
 * along with its eaten card names. Clicking the sheep puts its eaten cards back on the board and
 * sends it running, after which it is hidden and taken off the spawnmap count.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class Sheep : MonoBehaviour
{
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private GameObject m_gameobject;
    [SerializeField]
    private Animator MyAnimator;

    [SerializeField]
    private Vector3 JugdeAreaOffset;
    [SerializeField]
    private Transform EatPos;
    [SerializeField]
    private Transform MouthPos;
    [SerializeField]
    private float WalkSpeed=2;
    [SerializeField]
    private float JugdeArea=0.18f;
    [SerializeField]
    private float EatArea = 0.18f;
    /// <summary>
    /// True while an action is in progress; Update starts a new one only when it is false.
    /// </summary>
    bool Gesture;
    Vector2 dire;
    Vector2 aimpos;
    /// <summary>
    /// Names of the eaten cards, passed on in a merge and respawned by BoomCard.
    /// </summary>
    List<string> CardName = new List<string>();
    [SerializeField]
    private List<SpriteRenderer> AllChild;
    /// <summary>
    /// Scale the sheep returns to after a press; merges raise it.
    /// </summary>
    public Vector3 Beforelocal;
    /// <summary>
    /// Once true, timers no longer clear Gesture, so no new action begins.
    /// </summary>
    bool run;
    int ClickCount;
    public Transform M_transform()
    {
        return m_transform;
    }
    public GameObject M_gameobject()
    {
        return m_gameobject;
    }

    private void Update()
    {
        if (Gesture == false)
        {
            // The integer Range excludes 3, so each of the three actions has an equal chance.
            int i = Random.Range(0, 3);
            if (i==0)
            {
                Walk(new Vector3(Random.Range(-3.84f, 3.69f), Random.Range(-2.36f, 5.69f)));
            }
            else if (i==1)
            {
                EatCard();
            }
			else
			{
                Idle();
            }
        }
    }
    private void Idle() 
	{
        Gesture = true;
        MyAnimator.Play("Idle");
        // Idles for 2 or 3 seconds, because the integer Range excludes 4.
        GameCenter.instance.AddTimingAction(Random.Range(2, 4),null, delegate 
        {
            if (run==false)
            {
                Gesture = false;
            }
        });
    }
    private void Walk(Vector3 pos) 
	{
        Gesture = true;
        MyAnimator.Play("Walk");
        aimpos = pos;
        dire =(pos- m_transform.position).normalized;
        // Faces the target by flipping the sign of the x scale while keeping its size.
        if (dire.x>0)
        {
            m_transform.localScale = new Vector3(-MyTools.GetAbs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }
		else
		{
            m_transform.localScale = new Vector3(MyTools.GetAbs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }
        // A walk lasts 2 to 6 seconds unless setting DurationTime to 0 ends it early.
        var timer = GameCenter.instance.AddTimingAction(Random.Range(2, 7), null,null);
        timer.action = delegate 
        {
            // Layer 6 is the layer this code treats as sheep, so this sheep is found too, which is
            // why the loop below skips it.
            Collider[] colliders =Physics.OverlapSphere(m_transform.position + JugdeAreaOffset, JugdeArea, 1 << 6);
            // Arrival means within 0.5 units, compared squared against 0.25.
            if (Vector2.SqrMagnitude(aimpos - new Vector2(m_transform.position.x, m_transform.position.y)) < 0.25f)
			{
                if (run==false)
                {
                    Gesture = false;
                }
                timer.DurationTime = 0;
            }
            foreach (var collider in colliders)
            {
                // Only an active sheep that is not fleeing merges, and the break limits it to one
                // merge.
                if (collider.gameObject != gameObject && !run && m_gameobject.activeSelf)
                {
                    GameCenter.instance.spawnmap.ReduceASheep(this);
                    m_gameobject.SetActive(false);
                    timer.DurationTime = 0;
                    if (run==false)
                    {
                        Gesture = false;
                    }
                    var localscale = collider.transform.localScale;
                    // The merged sheep keeps the larger size: if this sheep is taller, the other
                    // takes its magnitudes but keeps its own facing sign.
                    if (m_transform.localScale.y>localscale.y)
                    {
                        localscale.x = Mathf.Sign(localscale.x) * MyTools.GetAbs(m_transform.localScale.x);
                        localscale.y = m_transform.localScale.y;
                        localscale.z = m_transform.localScale.z;
                    }

                    var other = collider.GetComponent<Sheep>();
                    foreach (var cardname in CardName)
                    {
                          other.CardName.Add(cardname);
                    }
                    // Grows by 0.05 on each axis, so 0.4 becomes 0.45, and this becomes the other
                    // sheep's resting scale.
                    Vector3 endlocal = new Vector3(Mathf.Sign(localscale.x) * (MyTools.GetAbs(localscale.x) + 0.05f), localscale.y + 0.05f, localscale.z + 0.05f);
                    collider.transform.DOScale(endlocal, 0.2f).SetEase(Ease.OutBounce);
                    other.Beforelocal = endlocal;
                   
                    // Spawns the Clouds effect where this sheep disappeared.
                    GameCenter.instance.PutObject(GameCenter.instance.GetObject_Preload_Name("Clouds", m_transform.position, Quaternion.identity), 1f);
                    break;
                }
            }
            // A sheep that starts fleeing during a walk ends the walk timer at once.
            if (run)
            {
                timer.DurationTime = 0;
            }
        };
        timer.KillAction = delegate 
        {
            // Clears Gesture so Update can choose again, unless the sheep is fleeing.
            if (run == false)
            {
                Gesture = false;
            }
        };
    }
    private void EatCard() 
	{
        // A sheep holding 10 or more names no longer starts eating; Gesture stays false and Update
        // rolls again on the next frame.
        if (CardName.Count<10)
        {
            Gesture = true;
            MyAnimator.Play("EatCard");
           // Eating takes 2 seconds; PUBLIC_EatCard does the actual pickup.
           var timer = GameCenter.instance.AddTimingAction(2f,null,null);
            timer.KillAction = delegate
            {
                if (run == false)
                {
                    Gesture = false;
                }
            };
        }
    }          
    public void  PUBLIC_EatCard()
    {
        // Layer 3 holds clickable board cards; 卡片.Hide moves cards to layer 4.
        Collider[] colliders = Physics.OverlapSphere(EatPos.position, EatArea, 1 << 3);
        foreach (var collider in colliders)
        {
            print("eat");
            var card = collider.GetComponent<卡片>();
            // Moving the card to layer 4 keeps it out of later overlaps and clicks while it flies
            // to the mouth.
            card.M_gameobject().layer = 4;
            card.M_transform().DOMove(MouthPos.position, 0.6f).OnComplete(()=> 
            {
                card.M_gameobject().SetActive(false);
                GameCenter.instance.spawnmap.RemoveCard(card);
            });
            card.M_transform().DOScale(Vector3.zero,0.6f);
            // The name is recorded at once, before the 0.6 second tween finishes.
            CardName.Add(card.M_gameobject().name);
        }
    }
    /// <summary>
    /// Raises the sorting order of every child sprite, by 6 unless a different amount is given.
    /// </summary>
    public void AddLayer(int Add=6) 
	{
        foreach (var child in AllChild)
        {
            child.sortingOrder += Add;
        }
    }
    public void PUBLIC_Step() 
	{
        // The Vector2 dire becomes a Vector3 with z 0, and the speed is WalkSpeed units per
        // second.
        m_transform.Translate(dire * Time.deltaTime * WalkSpeed);
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(m_transform.position + JugdeAreaOffset, JugdeArea);
        Gizmos.DrawWireSphere(EatPos.position,EatArea);
    }
    private void OnMouseDown()
    {
        var target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Casts a ray from z -5 along +z that can only hit layer 6.
        var mouseray = MyTools.CreateOffsetRaycast3D(new Vector3(target.x, target.y, -5), Vector3.forward, 200, 1 << 6);
        if (mouseray.collider != null )
        {
            // A press swells the sheep to 1.2 times its resting scale and keeps its current facing
            // sign.
            m_transform.DOScale(new Vector3(Mathf.Sign(m_transform.localScale.x) * MyTools.GetAbs(Beforelocal.x), Beforelocal.y, Beforelocal.z) *1.2f, 0.385f);
        }
    }
    private void OnMouseUp()
    {
        if (run==false)
        {
            var target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var mouseray = MyTools.CreateOffsetRaycast3D(new Vector3(target.x, target.y, -5), Vector3.forward, 200, 1 << 6);
            // A release counts only when the cursor is still over this sheep.
            if (mouseray.collider != null && mouseray.collider.gameObject == m_gameobject)
            {
                m_transform.DOScale(new Vector3(Mathf.Sign(m_transform.localScale.x) * MyTools.GetAbs(Beforelocal.x), Beforelocal.y, Beforelocal.z), 0.385f);
                DarkTonic.MasterAudio.MasterAudio.PlaySound("羊叫");
                ClickCount++;
                // With the threshold at 1, the first click already frees the cards and sends the
                // sheep away.
                if (ClickCount >= 1)
                {
                  
                    BoomCard();
                    RunAway();
                }
            }
        }
    }
    private void RunAway() 
	{
        // Setting run stops every pending timer from clearing Gesture, so the sheep starts no
        // other action.
        Gesture = true;
        run = true;
        MyAnimator.Play("Walk");
        MyAnimator.speed = 2f;
        WalkSpeed += 6;
        // After 3 seconds the sheep is hidden and the spawnmap's sheep count goes down.
        GameCenter.instance.AddTimingAction(3f,null,null).KillAction =delegate 
        {
            m_gameobject.SetActive(false);
            GameCenter.instance.spawnmap.ReduceASheep(this);
        };
    }
    private void BoomCard() 
	{
        foreach (var cardname in CardName)
        {
            // Each eaten card reappears at the sheep and lands within 0.5 of it on every axis.
            GameCenter.instance.spawnmap.AddCard(cardname, m_transform.position, m_transform.position+new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)));
        }
    }
}
