/*
 * Opens a fixed external web page through Application.OpenURL.
 */
using UnityEngine;

public class GotoPelbevex : MonoBehaviour
{
    public void UIFUNCTION_GotoPelbevexSpace() 
	{
        Application.OpenURL("https://space.bilibili.com/12345678");
    }
   
}
