using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;


public class useData : MonoBehaviour
{
	
	
	public void Awake()
	{
	}
	public void StoreDataAsStringData(JsonData[] jsonData, string sheetName)
	{
		List<string> lstRawTableData = new List<string>();
		List<string> lstAllInstanceIDInTable = new List<string>();
		
		string strRawTableData = string.Empty;  //empty the stored string
		string token = ":";
		// Each entry becomes one line of its values joined by ":", in the order of the entry's
		// keys; a value containing ":" cannot be told apart from a separator afterwards.
		foreach(JsonData entry in jsonData)
		{
			strRawTableData = string.Empty;
			ICollection<string> colquestNames = entry.Keys;
			//iterate over key of each colomn or sheets colomn in the server
			foreach(string question in colquestNames)
			{
				// Values under instanceID or ItemID are collected here and also joined into the
				// row string below.
				if(question == "instanceID" || question == "ItemID")
				{
					lstAllInstanceIDInTable.Add(entry[question].ToString());
				}
				//merging each col data into a single string seprated by token
				//which means we just merged each column and its data in a single string
				//------
				//SO NOW WE HAVE DATA FOR EACH COLOMN IN A STRING
				//------
				strRawTableData = strRawTableData + entry[question].ToString() + token;
			}
			//cleansing string by removing last token dont need it.
			strRawTableData = strRawTableData.Remove(strRawTableData.Length-1); //Remove last extra seperator
			//Adding data of each row
			lstRawTableData.Add(strRawTableData);
			//finally printing it 
			Debug.Log("COMPLETED RAW DATA : "+strRawTableData);
		}
	}
	public void DoSomethingWithTheData(JsonData[] ssObjects, string sheetName, Action<bool> callback) 
	{
	}
	
}
