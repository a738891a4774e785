/*
 * At Start, puts each configured GameObject into the skeleton slot with the same name, wrapping it
 * in a GameObjectAttachment, in array order.
 */
using Spine;
using UnityEngine;

public class SpinePlaygroundAttatcher : MonoBehaviour
{
	public SkeletonAnimation _spineToAttatch;
	public PlaygroundAttatchment[] _attatchments;

	public SpinePlaygroundAttatcher ()
	{
	}

	void Start ()
	{
		foreach (var attatchment in _attatchments)
		{
			Slot slot = _spineToAttatch.skeleton.FindSlot (attatchment.AttatchmentName);
			slot.attachment = new GameObjectAttachment (attatchment.AttatchObject, attatchment.AttatchmentName);
		}
	}

	void Update ()
	{
	}
}
