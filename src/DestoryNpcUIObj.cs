/*
 * Drag handle that removes a hero from the player's group when dropped onto that hero's NPCUIobj
 * card. The handle itself always snaps back to the parent and position it had when the drag
 * started.
 */
using UnityEngine;

public class DestoryNpcUIObj : UIDragDropItem
{
	Transform oldParent;
	Vector3 oldPosition;
	protected override void OnDragStart ()
	{
		oldParent = transform.parent;
		oldPosition = transform.localPosition;
		base.OnDragStart();

	}
	protected override void OnDragDropRelease (GameObject surface)
	{
		base.OnDragDropRelease(surface);
		NPCUIobj npcUi = surface != null ? surface.GetComponent<NPCUIobj>() : null;
		transform.parent = oldParent;
		transform.localPosition = oldPosition;
		PowerGroupEntity group = GameControler.Instance.playerGourp;
		// Uses the same removal steps as NpcInfoPanel.Click_Destory, and the event lets MainPanel
		// animate the card away.
		if (npcUi != null && group.npcMap.Contains(npcUi.owner))
		{
			npcUi.owner.endTime = GameControler.Instance.gameTime;
			GameControler.Instance.playerGourp.removedNpcData.Add(npcUi.owner);
			GameControler.Instance.playerGourp.npcMap.Remove(npcUi.owner);
			Utility.Singleton<Utility.EventManager>.Instance.DispatchEvent(EventID.DestoryHero, new object[] {npcUi.owner.guid });
		}
	}
}
