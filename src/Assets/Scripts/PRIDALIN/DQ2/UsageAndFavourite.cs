using UnityEngine;
using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	//Info about general item usage for favourites
	[System.Serializable]
	public class UsageData
	{
		public UsageType type; //UsageType to track (skills, sleight etc)
		public int defId;		//defId of the object (skill, monster, etc)
		public long useCount; //usage counter
	}
	
	[System.Serializable]
	public class FavouriteData
	{
		public UsageData[] usageData = new UsageData[0]; //array of tracked usage, sparse populated
	
		[NonSerialized]
		public bool isDirty = false;

		[NonSerialized]
		Dictionary<UsageType, Dictionary<int, UsageData>> _usageDataByTypeAndDefId; //for quick lookup
		
		
		//initializes the lookup table for usage data
		//This is a runtime only dictionary for quick lookup
		public void Initialize()
		{
			//create a fast lookup table
			_usageDataByTypeAndDefId = new Dictionary<UsageType, Dictionary<int, UsageData>>();
			
			// If usageData holds repeated type and defId pairs, the first one wins and later ones
			// are never looked up.
			for(int i = 0; i < usageData.Length; i++)
			{
				UsageData data = usageData[i];
				
				if (!_usageDataByTypeAndDefId.ContainsKey(data.type))
					_usageDataByTypeAndDefId[data.type] = new Dictionary<int, UsageData>();
					
				Dictionary<int, UsageData> defIds = _usageDataByTypeAndDefId[data.type];
				
				if(!defIds.ContainsKey(data.defId))
					defIds[data.defId] = data;
			}
		}
		
		//increases the usage count for the particular usage type and defId
		//Used to track what favourite items are used the most, and automatically show them 
		public void AddUsage(UsageType type, int defId, int count)
		{
			// Set on every call, even when count is 0.
			isDirty = true;
			
			if (!_usageDataByTypeAndDefId.ContainsKey(type))
				_usageDataByTypeAndDefId[type] = new Dictionary<int, UsageData>();

			Dictionary<int, UsageData> defIds = _usageDataByTypeAndDefId[type];
			
			//if this is a new tracked item, create new entry and add to serialized array.
			if(!defIds.ContainsKey(defId))
			{
				UsageData newUsage = new UsageData(){ type = type, defId = defId, useCount = 0};
				defIds[defId] = newUsage;
				
				// The same UsageData object is held by both the lookup and the array, so later
				// count increments reach the saved data.
				List<UsageData> usageList = new List<UsageData>(usageData);
				usageList.Add(newUsage);
				usageData = usageList.ToArray();
			}
			
			// Adds to the existing count; count is not checked, so a negative value lowers it.
			defIds[defId].useCount += count;
		}

		/// <summary>
		/// Returns one of the most used UsageData for a UsageType.
		/// If there are more than one with the same count, it will return
		/// a random one.
		/// </summary>
		public UsageData GetMostUsedDataForType(UsageType type)
		{
			// Stays null when the type has never been tracked.
			UsageData ret = null;
			
			if (_usageDataByTypeAndDefId.ContainsKey(type))
			{
				// Starting below zero lets an entry with zero uses still be chosen.
				long biggestUseCount = -1;
				Dictionary<long, List<UsageData>> useCountToUsageData = new Dictionary<long, List<UsageData>>();
				
				foreach(UsageData data in _usageDataByTypeAndDefId[type].Values)
				{
					if(!useCountToUsageData.ContainsKey(data.useCount))
						useCountToUsageData.Add(data.useCount, new List<UsageData>());
					
					useCountToUsageData[data.useCount].Add(data);
					
					if (data.useCount > biggestUseCount)
						biggestUseCount = data.useCount;
				}

				//find the data for the usage with the highest use count
				List<UsageData> list = useCountToUsageData[biggestUseCount];

				//return a random one in case several have the same use count
				ret = list.RandElement();
			}
			
			return ret;
		}
	}
}
