/*
 * Fills a reward row with a name and its integer reward amount, shown as text.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Helpers;
using Proyecto26;
using Assets.Scripts.Api;

public class CalendarRewardView : MonoBehaviour 
{
	[SerializeField]
	private Text txtName;
	[SerializeField]
	private Text txtReward;

	public void Init(string name , int reward)
	{
		
		txtName.text = name;
		txtReward.text = reward.ToString();
	}

}
