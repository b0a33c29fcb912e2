/*
 * Controls a card lying on the board. A press over any layer-3 card swells this card, and a
 * release over this card sends it to the bar through GotoUI. A successful GotoUI sets use, which
 * blocks further clicks. Hide and Show grey or restore the border and move the card between layer
 * 4 and the clickable layer 3.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class 卡片 : MonoBehaviour
{
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private GameObject m_gameobject;
    [SerializeField]
    private SpriteRenderer Boundery;
    [SerializeField]
    private BoxCollider Collider;
    public float Move_Speed = 5f;
    public float Rotate_Speed = 5f;
    public float Rotate_R = 1f;
    /// <summary>
    /// Set once the bar has accepted the card.
    /// </summary>
    private bool use;
	public Transform M_transform() 
	{
		return m_transform;
	}
	public GameObject M_gameobject() 
	{
		return m_gameobject;
	}
    private void OnMouseDown()
    {
        if (use==false)
        {
            var target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          var mouseray= MyTools.CreateOffsetRaycast3D(new Vector3(target.x, target.y, -5), Vector3.forward, 200, 1 << 3);
            if (mouseray.collider!=null)
            {
                // Swells to 0.45 on press; release returns it to 0.38.
                m_transform.DOScale(0.45f, 0.385f);
            }
        }
    }
    public void Hide() 
	{
        Boundery.DOColor(Color.grey, 0.3f);
        m_gameobject.layer = 4;
    }
    public void Show()
    {

        Boundery.DOColor(Color.white, 0.3f);
        m_gameobject.layer =3;
    }
    private void OnMouseUp()
    {
        if (use == false)
        {
            m_transform.DOScale(0.38f, 0.385f);
            var target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var mouseray = MyTools.CreateOffsetRaycast3D(new Vector3(target.x, target.y, -5), Vector3.forward, 200, 1 << 3);
            if (mouseray.collider!=null &&mouseray.collider.gameObject==m_gameobject)
            {
                   // Stays false when the bar is full.
                   use = GotoUI(m_transform.position);
            }
        }
    }
    private bool GotoUI(Vector3 before) 
	{
        MiniCard mincard = null;
        // AddCard fails when seven cards fill the bar; on success it puts the new hidden slot card
        // in mincard.
        if (GameCenter.instance.Card_UI.AddCard(m_gameobject.name,Boundery.sprite, ref mincard,m_transform.position))
        {
            // Flies to the newest slot, which EndCardPos works out after the card has been added.
            m_transform.DOMove(GameCenter.instance.Card_UI.EndCardPos(), 0.3f).OnComplete(() => 
            {
                // The slot card appears, and CheckOk looks for a triple, only after arrival, so
                // the match includes this card.
                gameObject.SetActive(false);
                GameCenter.instance.spawnmap.RemoveCard(this);
                mincard.M_gameobjct.SetActive(true);
                GameCenter.instance.Card_UI.CheckOk();
               
            });
            MasterAudio.PlaySound("q弹");
            return true;
        }
        return false;
    }
}
