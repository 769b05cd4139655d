/*
 * Persistent singleton that turns incoming swipe strings into integer directions and raises
 * OnSwipe for subscribers.
 */
using System;
using UnityEngine;
using SA.Common.Pattern;



public class ISN_GestureRecognizer : SA.Common.Pattern.Singleton<ISN_GestureRecognizer> {

	public event  Action<ISN_SwipeDirection> OnSwipe = delegate {};

	void Awake() {
		DontDestroyOnLoad(gameObject);	
	}


	void OnSwipeAction(string data) {
		// Non-numeric data makes Convert.ToInt32 throw, while null yields direction 0.
		int direction = Convert.ToInt32(data);
		OnSwipe((ISN_SwipeDirection)direction);
	}


	

}
