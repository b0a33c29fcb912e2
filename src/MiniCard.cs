/*
 * Holds the references for one card shown in the bar; HideCard and ShowCard switch only its image,
 * and the object stays active.
 */
using UnityEngine;

public class MiniCard : MonoBehaviour
{
    public Transform M_Transfrom;
    public GameObject M_gameobjct;
    public UnityEngine.UI.Image MyImage;
    public Vector3 BeforePos;
    public void HideCard() 
	{
        MyImage.enabled = false;
    }
    public void ShowCard() 
	{
        MyImage.enabled = true;
    }
}
