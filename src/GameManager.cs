/*
 * Base class for scene managers. Awake registers the subclass's listeners. Start fills the seat UI
 * from the current room, but only in CardGameManager, then asks for room info and logs an error if
 * that request times out.
 */
using System;
using System.Linq;
using UnityEngine;

public abstract class GameManager : MonoBehaviour
{
	public bool isQuit;

	public abstract void AddListener();
	public abstract void RemoveListener();
	public abstract void OnGotoScene(string sceneName);

	private static Action m_action;

	public void Awake()
	{
		AddListener();
	}

	public virtual void Start()
	{
		if (this is CardGameManager)
		{
			// Seats are set only when the room has at least one user, so a null or empty list
			// leaves the seat UI unchanged.
			if (Global._G.currentRoom.users != null && Global._G.currentRoom.users.Any())
			{
				GameUIController.SetUsers(Global._G.currentRoom.users);
			}
		}

		BuildWarpHelper.GetRoomInfo(Global._G.currentRoom, () =>
		{
			Debug.LogError("GetRoomInfo is time out.");
		});
	}

	public virtual void Update() { }
}
