/*
 * Lets any thread post actions to the frame loop. Each LateUpdate runs only the actions queued
 * before it began, so an action queued by a running action waits a frame.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

public class LateUpdaterLastOrder : MonoBehaviour
{
	private static readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();

	public static void AddAction(Action action)
	{
		actions.Enqueue(action);
	}

	private void LateUpdate()
	{
		int count = actions.Count;
		while (count-- > 0 && actions.TryDequeue(out Action action))
		{
			action();
		}
	}
}
