/*
 * Queues parameterless actions from any thread and runs them on Unity's main thread, one per
 * frame, inside Update. AddTask and Update share the list under a lock on the list itself. Awake
 * keeps the first instance and destroys the GameObject of any later copy. Instance falls back to a
 * scene search when the static field is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ApplicationMainThreadDispatcher : MonoBehaviour {

    private static ApplicationMainThreadDispatcher instance;
    private List<Action> executionListWithoutParams = new List<Action>();
    private Dictionary<Action<bool>, bool> executionListWithBoolParam = new Dictionary<Action<bool>, bool>();

    public static ApplicationMainThreadDispatcher Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<ApplicationMainThreadDispatcher>();
                if (!instance)
                {
                    Debug.LogWarning("There is no ApplicationMainThreadDispatcher but one script is trying to access it");
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (instance != null)
        {
            if (instance != this)
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            instance = this;
        }
    }

    public void AddTask(Action actionToQueue)
    {
        lock (executionListWithoutParams)
            executionListWithoutParams.Add(actionToQueue);
    }

    private void Update()
    {
        // Only one task runs per frame, so three queued tasks finish over three successive frames.
        if (executionListWithoutParams.Count > 0)
        {
            Action taskToExecute;
            lock (executionListWithoutParams)
            {
                taskToExecute = executionListWithoutParams[0];
                executionListWithoutParams.RemoveAt(0);
            }
            // The action runs after the lock is released, so a task can call AddTask again without
            // waiting on the list. A null entry is removed and skipped.
            if (taskToExecute != null)
            {
                taskToExecute();
            }


        }
    }
}
