/*
 * Keeps the player's coin balance, collection flags and timed-gift schedule in a single instance
 * that survives scene loads. Timed gifts compare the minutes since LastRewardDate with the delay
 * at RewardScheduleIndex, and GiveGift resets the date, advances the index and saves. A prize
 * costs coins and marks one PatternCollection slot as owned. After that the unlocked count is
 * recounted and the mode unlocks are checked again.
 */
using UnityEngine;
using System;
using I2.Loc;

public class CurrencyManager : MonoBehaviour {
	
	public int Coins{ get; set; }
	
	public string Name{ get; set; }
	
	/// <summary>
	/// Slot i holds 1 when pattern i is owned and 0 otherwise. Only the first TotalUnlockables
	/// slots are ever counted.
	/// </summary>
	public int[] PatternCollection{get; set;}
	public int ActivePattern{get; set;}
	public int ActiveCardBack{ get; set; }
	
	public DateTime LastRewardDate{get; set;}
	
	public int RewardScheduleIndex{get; set;}
	
	/// <summary>
	/// These are the minutes to wait before each successive gift. Once the index runs past the end,
	/// the last entry repeats.
	/// </summary>
	public int[] RewardTimeSchedule{get; set;}
	
	private static CurrencyManager _instance;

	public int TotalUnlockables = 0;
	public int UnlockedThemes = 0;
	
	public bool Mode2Unlocked = false;
	public bool Mode3Unlocked = false;
	
	public int ModesPlayed = 1;
	
	
	public int BoostModeUnlockCount = 5;
	public int JumboModeUnlockCount = 11;
	
	public int MissedPrizeCount = 0;
	
	private bool _prizeModeRandom = false;
	private bool _allowMisses = false;
	
	public bool StoryBeat2 = false;
	public bool StoryBeat3 = false;
	public bool StoryBeat4 = false;
	

	public static CurrencyManager Instance { get { return _instance; } }	
	
	void Awake() {
		
		
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			// Only this component is destroyed, not its GameObject, and the field resets below
			// still run on the discarded instance.
			Destroy(this);
			Debug.LogWarning("A redundant CurrencyManager has been found and destroyed.");
		}
		
		Coins = 0;
		ActivePattern = 0;
		ActiveCardBack = 0;
		
		// On a fresh start the first gift waits RewardTimeSchedule[0], which is zero minutes.
		LastRewardDate = DateTime.Now;
		
		RewardScheduleIndex = 0;
		
		RewardTimeSchedule = new int[]{0, 15, 30, 60, 90, 120, 150, 180, 240, 300, 360}; 
		
		CreatePatternsCollection();
		
	}

	public void CreatePatternsCollection(){
		
		PatternCollection = new int[1000];
		for(int i = 0; i < PatternCollection.Length; i++){
			
			PatternCollection[i] = 0;
					
		}
		// The active pattern, which is slot 0 after Awake, starts as owned.
		PatternCollection[ActivePattern] = 1;
		
	}
	
	
	public bool RewardCheck(){
		
		DateTime prevTime = LastRewardDate;
		DateTime curTime = System.DateTime.Now;
		
		TimeSpan timeSpan = curTime.Subtract(prevTime);
		
		if(RewardScheduleIndex > RewardTimeSchedule.Length - 1){
			RewardScheduleIndex = RewardTimeSchedule.Length - 1;
		}
		
		// Example: with index 3 the wait is 60 minutes, so 45 minutes since the last gift returns
		// false. An index of 15 is clamped to 10 and needs 360 minutes.
		if(timeSpan.TotalMinutes >= RewardTimeSchedule[RewardScheduleIndex]){  
			return true;
		}
		
		return false;
	}  
	
	
	private int CalculateTimeLeftToNextGift(){
		DateTime prevTime = LastRewardDate; 
		DateTime curTime = System.DateTime.Now; 
		
		TimeSpan timeSpan = curTime.Subtract(prevTime);
		
		if(RewardScheduleIndex > RewardTimeSchedule.Length - 1){
			RewardScheduleIndex = RewardTimeSchedule.Length - 1;
		}
		
		int nextRewardDelay = RewardTimeSchedule[RewardScheduleIndex];
		
		// Elapsed minutes are truncated to whole minutes. With a 60-minute delay, 45 elapsed
		// minutes gives 15, and 75 elapsed minutes gives -15, which is clamped to 0.
		int timeLeft = nextRewardDelay - (int)timeSpan.TotalMinutes; 
		
		if(timeLeft < 0){
			timeLeft = 0;
		}
		
		return timeLeft;
		
	}
	
	
	public void CheckModeUnlockRequirements()
	{
		// Each threshold is checked on its own, and this method only ever sets the flags to true.
		if(UnlockedThemes >= BoostModeUnlockCount){
			Mode2Unlocked = true;
		}
		if(UnlockedThemes >= JumboModeUnlockCount){
			Mode3Unlocked = true;
		}
		
	}

	public void GiveGift(int amount){

		Debug.Log("New Coin Reward!");

		LastRewardDate = DateTime.Now;
		
		RewardScheduleIndex += 1;
		
		Coins += amount;
		
		SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
		
	}
	
	public bool GiveRandomPrize(int cost)
	{
		bool result = false;

		if (Coins >= cost)
		{

			Coins -= cost;
			
			int selection = 1;
			
			if(_prizeModeRandom && MissedPrizeCount < 3){
				// The integer Range overload excludes its upper bound, so this picks a slot from 1
				// to TotalUnlockables - 2.
				selection = UnityEngine.Random.Range(1, TotalUnlockables-1);
			}
			
			else {
				
				Debug.Log("Choosing a Prize In Order, missed prizes is " + MissedPrizeCount);
				
				// In-order mode takes the lowest unowned slot. If every slot is owned, selection
				// stays at 1.
				for (int i = 0; i < TotalUnlockables; i++) {
					if (PatternCollection[i] == 0) {
						selection = i;
						break;
					}
				}
				
				if(_allowMisses && MissedPrizeCount < 3 && UnlockedThemes >= 2 && !AllPrizesEarned())
				{	
					
					// if two or more themes are unlocked, and we have missed less than 3 prizes, and all the prizes havent been earned yet
					
					Debug.Log("attempting miss chance " + (TotalUnlockables - UnlockedThemes));
					
					// Example: 20 unlockables with 5 unlocked gives 13, a one-in-13 chance of
					// forcing slot 0. With 19 unlocked the value is -1, which is raised to 2,
					// giving a one-in-two chance.
					int patternSubtractor = TotalUnlockables - UnlockedThemes - 2;
					
					if(patternSubtractor < 2){
						patternSubtractor = 2;
					}
					
					if(UnityEngine.Random.Range(0, patternSubtractor) == 0){
						selection = 0;
					}
				}
			}
			
			// Ownership is tested before the slot is marked, so result is true only for a newly
			// won pattern. A repeat counts as a miss.
			if (PatternCollection[selection] == 0) { 
				result = true;
			}
			
			ActivePattern = selection;
			
			Debug.Log("Prize Earned index: " + selection);
			
			PatternCollection[ActivePattern] = 1;
			
			if(!result){
				// Three misses in a row turn off both random selection and the miss chance.
				// In-order selection then picks an unowned slot, and that win resets the count.
				MissedPrizeCount += 1;
			}
			else {
				MissedPrizeCount = 0;
			}
			
			CalculateUnlockedThemes();
	        CheckModeUnlockRequirements();
			
	        SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
			
			CalculateUnlockedThemes();
		}

		return result;
	}

	public string GetActivePatternName(){
		
		string patternName = string.Empty;
		
		return patternName;
	}
	
	public string GetTimeUntilNextRewardString(){
		
		int timeLeft = CalculateTimeLeftToNextGift();
		
		float hoursLeft = timeLeft/60f;
		
		string str = I2.Loc.ScriptLocalization.Get("Coins In:") + "\n" ;
		
		if(timeLeft >= 60){
			
			// Example: 135 minutes left gives "2 h 15 m", while under 60 minutes only the minutes
			// are shown.
			str += string.Empty + (int)System.Math.Floor(hoursLeft) + " h ";
			
		}
		
		str += timeLeft % 60 + " m";
			

		return str;
		
	}
	
	public int CalculateUnlockedThemes(){
		
		UnlockedThemes = 0;
		
		for (int i = 0; i < TotalUnlockables; i++) {
			if (PatternCollection[i] == 1) {
				UnlockedThemes += 1;
			}
		}
		
		return UnlockedThemes;
	}
	
	public string GetCollectionProgressString(){
		
		return string.Format(I2.Loc.ScriptLocalization.Get("Pages Found Description"), CurrencyManager.Instance.UnlockedThemes, CurrencyManager.Instance.TotalUnlockables);
	}

	
	public bool AllPrizesEarned(){
		
		if(CalculateUnlockedThemes() >= TotalUnlockables){
			return true;
		}
		
		return false;
	}
}
