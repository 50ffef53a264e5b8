/*
 * Serializable statistics for one car. It holds unlock state, best-of-round records, running
 * totals and an odometer. UpdateData folds in one finished round, and Specs formats the stats as
 * text, or shows the unlock hint while the car is locked.
 */
using UnityEngine;

[System.Serializable]
public class CarData {
	
	public int index;		// css index
	public int games;
	public string myName;
	public int odometer;

	public float timeRecord;
	public int crashRecord;
	public float distanceRecord;

	public int itemsPicked;
	public int specialsFound;

	public float totalTime;
	public int totalCrashCount;

	public bool unlocked = false;
	/// <summary>
	/// The constructor appends to this initial value, giving "LOCKED\n\n" followed by the
	/// description.
	/// </summary>
	public string unlockDescription = "LOCKED\n";


	public CarData(int idx, string nam, bool unlockStatus, string desc){
		index = idx;
		myName = nam;
		unlocked = unlockStatus;
		unlockDescription += "\n" +desc;
	}

	public void UnlockMe(){
		if(!unlocked){
			// Written only on the first unlock, storing this car's name under the
			// "UnlockedSomething" PlayerPrefs key.
			PlayerPrefs.SetString("UnlockedSomething", myName);
			unlocked = true;
		}
	}

	public void AccumulateMileageBy(int meters)
	{
		odometer += meters;
	}

	public void UpdateData(float time, int crashes, float dist, int itemsPickedThisRound,bool special){
		// Records change only when strictly exceeded, so a tie keeps the old value.
		if (time > timeRecord){
			timeRecord = time;
		}
		if (crashes > crashRecord){
			crashRecord = crashes;
		}
		if (dist > distanceRecord){
			distanceRecord = dist;
		}

		if (special){
			specialsFound++;
		}

		itemsPicked += itemsPickedThisRound;
		totalTime += time;
		totalCrashCount += crashes;

		// Each call counts as one game played.
		games++;
	}

	public string Specs(){
		if (unlocked){
			return "GAMES PLAYED: " +games
			+  "\nTIME RECORD: " + MyUtils.floatToTimecodeString(timeRecord)
			+ "\nTOTAL TIME: " + MyUtils.floatToTimecodeString(totalTime)
			+ "\nCRASH RECORD: " + crashRecord
			+ "\nTOTAL CRASHES CAUSED: " + totalCrashCount
			+ "\nDISTANCE RECORD: "+ MyUtils.formattedDistance(distanceRecord)
			+ "\nTOTAL DISTANCE DRIVEN: " + MyUtils.formattedDistance(odometer);
		} else {
			return unlockDescription;
		}
	}






}
