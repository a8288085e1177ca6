// Stand-in for Unity's coroutines (not the real engine): YieldInstruction, WaitForSeconds, Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Scaled game time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	// A running routine: nested IEnumerators run inside it; it waits on null, WaitForSeconds, WWW, Coroutine.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal bool done;
		object waitingOn;
		long yieldFrame;
		double resumeTime;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push (routine);
		}

		internal bool Ready {
			get {
				if (Engine.frameCount <= yieldFrame)
					return false;
				if (waitingOn is WaitForSeconds)
					return Engine.time >= resumeTime - 1e-6;
				if (waitingOn is WWW)
					return ((WWW)waitingOn).isDone;
				if (waitingOn is Coroutine)
					return ((Coroutine)waitingOn).done;
				return true;
			}
		}

		internal void Step ()
		{
			while (!done) {
				IEnumerator top = stack.Peek ();
				bool moved;
				try {
					moved = top.MoveNext ();
				} catch (Exception e) {
					Engine.LogException (e);
					done = true;
					return;
				}
				if (done)
					return;
				if (!moved) {
					stack.Pop ();
					if (stack.Count == 0)
						done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator) {
					stack.Push ((IEnumerator)current);
					continue;
				}
				waitingOn = current;
				yieldFrame = Engine.frameCount;
				if (current is WaitForSeconds)
					resumeTime = Engine.time + ((WaitForSeconds)current).seconds;
				return;
			}
		}
	}
}
