/*
 * Holds the game's shared services: lazily built singletons, an event bus keyed by EventID, a list
 * of repeating timers and a host that runs coroutines for plain objects. A singleton is created on
 * first read of Instance and then kept. Timers advance only when something calls TimerManager.Tick
 * with a type and a frame's time. Listeners run only through DispatchEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum EventID { AddHero, DestoryHero, ClickTimeRun, OpenSettingPanel, HeroHpDownShow, GuideEnd }

namespace Utility
{
    public class Singleton<T> where T : new()
    {
        /// <summary>
        /// GameTest clears this field by reflection, looking it up by the name instance, so
        /// renaming it stops the tests from resetting the singleton.
        /// </summary>
        static T instance;
        public static T Instance { get { if (instance == null) instance = new T(); return instance; } }
    }

    /// <summary>The active one in the scene, else a new object with T.</summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;
        public static T Instance
        {
            get
            {
                // A cached instance that was destroyed or made inactive is replaced, first by an
                // active one found in the scene and else by a new object.
                if (instance == null || !instance.gameObject.activeInHierarchy)
                    instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }

    public class EventManager : Singleton<EventManager>
    {
        Dictionary<EventID, List<Action<object[]>>> listeners = new Dictionary<EventID, List<Action<object[]>>>();

        /// <summary>The same listener added twice is kept once.</summary>
        public void AddEventListener(EventID id, Action<object[]> listener)
        {
            if (!listeners.TryGetValue(id, out var list)) listeners[id] = list = new List<Action<object[]>>();
            if (!list.Contains(listener)) list.Add(listener);
        }

        public void DispatchEvent(EventID id, params object[] args)
        {
            // Listeners run over a copy, so a listener may add listeners during a dispatch. Every
            // listener gets the same args array.
            if (listeners.TryGetValue(id, out var list))
                foreach (var listener in list.ToArray()) listener(args);
        }
    }

    public class Timer
    {
        public enum TimerType { GameTimeUpdate }
        public TimerType type;
        public float seconds, elapsed;
        public Action action;
        public int count;
    }

    public class TimerManager : Singleton<TimerManager>
    {
        List<Timer> timers = new List<Timer>();

        public Timer AddTimer(float seconds, Action action, Timer.TimerType type, int count)
        {
            var timer = new Timer { seconds = seconds, action = action, type = type, count = count };
            timers.Add(timer);
            return timer;
        }

        public void RemoveTimer(Timer timer) { timers.Remove(timer); }

        /// <summary>Runs each timer of the type whose time is up; it leaves after count runs.</summary>
        public void Tick(Timer.TimerType type, float deltaTime)
        {
            foreach (var timer in timers.ToArray())
            {
                // The leftover time after a firing is kept. With seconds 1 and ticks of 0.6, the
                // timer fires on the second tick and keeps about 0.2. A timer fires at most once
                // per tick.
                if (timer.type != type || (timer.elapsed += deltaTime) < timer.seconds) continue;
                timer.elapsed -= timer.seconds;
                // A starting count of 0 or below never reaches 0 here, so that timer repeats until
                // RemoveTimer is called.
                if (--timer.count == 0) timers.Remove(timer);
                timer.action();
            }
        }
    }
}

/// <summary>Runs coroutines for objects that are not behaviours, on a hidden behaviour of its own.</summary>
public class StaticUpdater : Utility.Singleton<StaticUpdater>
{
    MonoBehaviour runner;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (runner == null) runner = new GameObject("StaticUpdater").AddComponent<MonoBehaviour>();
        return runner.StartCoroutine(routine);
    }
}
