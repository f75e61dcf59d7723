/*
 * CurrentMonthCompare returns 1 if the local month equals the argument, else 0.
 */
using UnityEngine;
using System;

public class DateManager : MonoBehaviour {

	public DateManager () {
		
	}

	public int CurrentMonthCompare ( int tmonth ) {

		if ( DateTime.Now.Month == tmonth ) {
			return 1;
		} 

		return 0;
	}

}
