/*
 * Pauses the game and offers one freshly generated hero per card, in card order. Picking a card,
 * or letting the countdown run out, adds that hero to the player's group and closes the panel,
 * which also resumes the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseNpcPanel : MonoBehaviour
{
	public List<ChooseNpcObj> objs;
	List<NpcEntity> heros;
	public UISlider slider;
	public float maxTime = 30;
	float time;

	public void OpenPanel ()
	{
		gameObject.SetActive(true);
		time = 0;
		GameControler.Instance.isStop = true;
		heros = new List<NpcEntity>();
		for (int i = 0; i < objs.Count; i++)
		{
			heros.Add(NpcEntity.NewHero());
			objs[i].InitObj(heros[i]);
		}
	}

	public void ClickObj (NpcEntity hero)
	{
		GameControler.Instance.playerGourp.AddHero(hero);
		ClosePanel();
	}

	public void Quit ()
	{
		ClosePanel();
	}

	public void Update ()
	{
		time += Time.deltaTime;
		if (time > maxTime)
		{
			// Past maxTime a random candidate is picked. Closing deactivates the panel, so Update
			// stops after this frame.
			ClickObj(heros[Random.Range(0, heros.Count)]);
		}
		slider.value = Mathf.Clamp(maxTime - time, 0, maxTime) / maxTime;
	}

	public void ClosePanel ()
	{
		gameObject.SetActive(false);
		GameControler.Instance.isStop = false;
	}
}
