using UnityEngine;

public class DestoryNpcUIObj : UIDragDropItem
{
	Transform oldp;
	Vector3 oldVec3;
	/// <summary>
	/// The parent and local position are saved so the item always snaps back on release, whether or
	/// not the drop dismisses a character.
	/// </summary>
	protected override void OnDragStart ()
	{
		oldp = transform.parent;
		oldVec3 = transform.localPosition;
		base.OnDragStart();

	}
	protected override void OnDragDropRelease (GameObject surface)
	{
		base.OnDragDropRelease(surface);
		NPCUIobj npcUi = surface != null ? surface.GetComponent<NPCUIobj>() : null;
		transform.parent = oldp;
		transform.localPosition = oldVec3;
		PowerGroupEntity gourp = GameControler.Instance.playerGourp;
		// Only a character still in the player's npcMap is dismissed. These are the same steps as
		// NpcInfoPanel.Click_Destory.
		if (npcUi != null && gourp.npcMap.Contains(npcUi.owner))
		{
			npcUi.owner.endTime = GameControler.Instance.gameTime;
			GameControler.Instance.playerGourp.removedNpcData.Add(npcUi.owner);
			GameControler.Instance.playerGourp.npcMap.Remove(npcUi.owner);
			Utility.Singleton<Utility.EventManager>.Instance.DispatchEvent(EventID.DestoryHero, new object[] {npcUi.owner.guid });
		}
	}
}
