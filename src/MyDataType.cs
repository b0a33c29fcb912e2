/*
 * Plain data: a named Animancer clip transition that the inspector can serialize, and a tile's
 * offset and type number.
 */
using UnityEngine;

[System.Serializable]
public struct MyClipTransition 
{
	public string Name;
	public Animancer.ClipTransition Clip;

}
public struct ATile 
{
	public Vector3 OffsetPos;
	public int RandomType;
}
