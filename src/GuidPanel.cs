/*
 * Hides every guide and restarts the ones whose id is not yet in the saved guideList. It then
 * dispatches GuideEnd once for each id already in that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuidPanel : MonoBehaviour
{
    public List<GuideBasic> guides;

	int id;
	public void OpenPanel()
    {
		for(int i = 0; i < guides.Count; i++)
        {
			guides[i].gameObject.SetActive(false);
        }
		for (int i = 0; i < guides.Count; i++)
		{
			if(!Utility.Singleton<AccountFileInfo>.Instance.settingInfo.guideList.Contains(guides[i].id))
            {
				guides[i].InitGuide();
			}
		}
		for(int i=0;i< Utility.Singleton<AccountFileInfo>.Instance.settingInfo.guideList.Count;i++)
        {
			Utility.Singleton<Utility.EventManager>.Instance.DispatchEvent(EventID.GuideEnd, new object[] { Utility.Singleton<AccountFileInfo>.Instance.settingInfo.guideList[i] });
		}
    }
}
