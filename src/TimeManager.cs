/*
 * Runs work on the main thread and drives countdowns. Other threads hand actions to AddCallThread,
 * and Update runs everything queued once per frame. NextTime starts a coroutine on the shared
 * TimeManager object that counts a label down each second and then calls back. Queued actions run
 * only while that object exists and is enabled, which MainEntrace.Awake sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Legend.Game
{
    public class TimeManager : MonoBehaviour
    {
        private static readonly Queue<Action> mCallList = new Queue<Action>();

        //下一帧在主线程执行
        public static void AddCallThread(Action action)
        {
            // The queue is shared with Update, so every access goes through the same lock.
            lock (mCallList)
            {
                mCallList.Enqueue(action);
            }
        }

        public static void NextTime(int seconds, UILabel label, Action onEnd)
        {
            MonoSingleTon<TimeManager>.Instance.StartCoroutine(CountDown(seconds, label, onEnd));
        }

        private static IEnumerator CountDown(int seconds, UILabel label, Action onEnd)
        {
            for (int i = seconds; i > 0; i--)
            {
                // With 3 seconds the label shows 3s, 2s and 1s, one second apart, and then onEnd
                // runs. With 0 or less the loop is skipped and onEnd runs as soon as the coroutine
                // starts.
                label.text = i + "s";
                yield return new WaitForSeconds(1);
            }
            onEnd();
        }

        private void Update()
        {
            // Drains the queue until it is empty, so actions enqueued during draining, even by a
            // running action, still run in this frame.
            while (true)
            {
                Action call;
                lock (mCallList)
                {
                    if (mCallList.Count == 0)
                    {
                        return;
                    }
                    call = mCallList.Dequeue();
                }
                // Runs outside the lock, so a slow action or one that queues more work does not
                // block other threads. If the action throws, the rest stays queued for the next
                // frame.
                call();
            }
        }
    }
}
