/*
 * Keeps the bar of picked cards. Board cards join it through AddCard, each as a hidden MiniCard
 * copy that the caller shows once its fly-in tween ends, and the caller then asks CheckOk to clear
 * any three of a kind. A bar already holding seven cards ends the game. Move-out and undo take
 * cards off the end of the list and put them back on the board through GameCenter's spawnmap. Each
 * of these works once until ReSetKill zeroes the counters and whitens the buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardUI : MonoBehaviour
{
    /// <summary>
    /// Slot cards in bar order, so the last element is the newest; EndCardPos and the pop
    /// operations rely on this.
    /// </summary>
    List<MiniCard> cards=new List<MiniCard>();
    public MiniCard Card;
    public RectTransform m_rect_transfrom;
    public Transform m_transfrom;
    [SerializeField]
    private UnityEngine.UI.HorizontalLayoutGroup group;

    /// <summary>
    /// Scratch counts per card name, filled and emptied within a single CheckOk call.
    /// </summary>
    Dictionary<string, int> GetAmount = new Dictionary<string, int>();
    /// <summary>
    /// Counts completed move-outs, so each later batch sits higher and nearer in z than earlier
    /// ones.
    /// </summary>
    private int MoveOutLine;
    /// <summary>
    /// Uses of move-out and undo since the last ReSetKill; each action runs only while its count is
    /// zero.
    /// </summary>
    private int MoveOut_Counts;
    private int Ctrl_Z_Counts;
    public bool AddCard(string name,Sprite sprite,ref MiniCard aim,Vector3 BeforePos) 
	{
        // Seven cards fill the bar; adding an eighth ends the game and returns false, so the board
        // card stays where it is.
        if (cards.Count >= 7)
        {
            GameOver();
            return false;
        }
        cards.Add(GameObject.Instantiate<GameObject>(Card.M_gameobjct,m_transfrom).GetComponent<MiniCard>());
        // Kept hidden until the board card's tween reaches the slot.
        cards[cards.Count-1].M_gameobjct.SetActive(false);
        cards[cards.Count - 1].M_gameobjct.name = cards[cards.Count - 1].M_gameobjct.name.Replace("Clone", "");
        // Setting a component's name renames its GameObject, so this replaces the line above and
        // gives the name that CheckOk groups by.
        cards[cards.Count - 1].name = name;
        cards[cards.Count - 1].MyImage.sprite = sprite;
        // Remembered so Ctrl_Z can send the card back to where it was picked.
        cards[cards.Count - 1].BeforePos = BeforePos;
        aim = cards[cards.Count-1];
        return true;
    }
    public Vector2 EndCardPos() 
	{
        // Slot x starts at -1.68 and grows by 0.57 per card, so with 3 cards the last slot is
        // (-0.54, -3.13). The count already includes the card just added.
        return new Vector2(-1.68f, -3.13f) + (cards.Count - 1)* Vector2.right * 0.57f;
    }
    public void CheckOk() 
	{
        // Only active cards are counted, so a card still in flight is ignored.
        foreach (var card in cards)
        {
            if (card.M_gameobjct.activeSelf==false)
            {
                continue;
            }
            if (!GetAmount.ContainsKey(card.M_gameobjct.name))
            {
                GetAmount.Add(card.M_gameobjct.name, 1);
            }
            else 
            {
                GetAmount[card.M_gameobjct.name]++;
            }
        }
        foreach (var amount in GetAmount)
        {
            // Exactly three cards with one name trigger a clear.
            if (amount.Value == 3)
            {
                int u = 1;
                for (int i = 0; i < cards.Count; i++)
                {
                    // u caps the removal at three, and i-- makes up for RemoveAt shifting later
                    // cards down. For A,B,A,C,A this clears the three A cards and leaves B,C.
                    if (cards[i].M_gameobjct.activeSelf&&cards[i].M_gameobjct.name==amount.Key&&u<=3) 
                    {
                        cards[i].M_gameobjct.SetActive(false);
                        cards[i].M_Transfrom.SetParent(null);
                        cards.RemoveAt(i);
                        i--;
                        u++;
                    }
                }
                DarkTonic.MasterAudio.MasterAudio.PlaySound("消除",1f);
            }
        }
        // Cleared so counts never carry into the next call.
        GetAmount.Clear();
    }
    public void ReSetKill()
    {
        MoveOut_Counts = 0;
        Ctrl_Z_Counts = 0;
        GameCenter.instance.spawnmap.Disturbance_CanUse_Count = 0;
        GameCenter.instance.GetUI("撤回").GetComponent<UnityEngine.UI.Image>().color = Color.white;
        GameCenter.instance.GetUI("移出").GetComponent<UnityEngine.UI.Image>().color = Color.white;
        GameCenter.instance.GetUI("打乱").GetComponent<UnityEngine.UI.Image>().color = Color.white;
    }
    public void UI_MoveOut(int amount) 
	{
        // Runs only once per reset and only when the bar holds cards.
        if (MoveOut_Counts <=0&&cards.Count>0)
        {
            Mathf.Clamp(cards.Count - 3, 0, cards.Count - 1);
            for (int i = 0; i < amount; i++)
            {
                if (cards.Count > 0)
                {
                    // Each popped card lands 0.6 further left. Each earlier move-out raises the
                    // row by 0.1 and shifts it 0.1 toward negative z, so the second card of the
                    // second move-out gets the offset (-0.6, 1.1, -0.4).
                    GameCenter.instance.spawnmap.AddCard(cards[cards.Count - 1].M_gameobjct.name, cards[cards.Count - 1].M_Transfrom.position, m_transfrom.position + new Vector3(-0.6f* i, 1f + MoveOutLine * 0.1f, -0.3f - MoveOutLine * 0.1f));
                    cards[cards.Count - 1].M_gameobjct.SetActive(false);
                    cards[cards.Count - 1].M_Transfrom.SetParent(null);
                    cards.RemoveAt(cards.Count - 1);
                }
            }
            MoveOutLine++;
            MoveOut_Counts++;
            // The grey button marks the action as used until ReSetKill.
            GameCenter.instance.GetUI("移出").GetComponent<UnityEngine.UI.Image>().color = Color.gray;
        }
    }
    public void Ctrl_Z() 
	{
        if (cards.Count>0 && Ctrl_Z_Counts<=0)
        {
            // Undo returns only the newest card, to its recorded BeforePos.
            GameCenter.instance.spawnmap.AddCard(cards[cards.Count - 1].M_gameobjct.name, cards[cards.Count - 1].M_Transfrom.position, cards[cards.Count-1].BeforePos);
            cards[cards.Count - 1].M_gameobjct.SetActive(false);
            cards[cards.Count - 1].M_Transfrom.SetParent(null);
            cards.RemoveAt(cards.Count - 1);
            Ctrl_Z_Counts++;
            GameCenter.instance.GetUI("撤回").GetComponent<UnityEngine.UI.Image>().color = Color.gray;
        }
    }
    public void GameOver() 
	{
        GameCenter.instance.UIFUNCTION_GameOver();
    }
}
