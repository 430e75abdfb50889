/*
 * Shows or hides this panel by toggling its own GameObject; MainPanel opens it.
 */
using UnityEngine;

public class GamePassedPanel : MonoBehaviour
{
	public void OpenPanel ()
	{
		gameObject.SetActive(true);
	}

	public void ClosePanel ()
	{
		gameObject.SetActive(false);
	}
}
