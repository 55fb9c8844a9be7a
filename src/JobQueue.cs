using System.Collections.Generic;
using UnityEngine;

/**
Job is a data structure that is executable in a queue if it does not have a dependency.
DelegateJob is a job that runs a given function.
**/
public abstract class Job {
	List<Job> mDependencies; //current job is dependent on these jobs if they exists
	public abstract bool DoWork();
	//HasDependency returns true if the job has dependency, false if there are no dependencies
	public bool HasDependency {
		get {
			// Null and empty lists both count as having no dependency.
			return (mDependencies == null || mDependencies.Count == 0) ? false : true;
		}
	}
	public virtual void Destroy() {
		//when job is destroyed, ensure to free objects if needed to prevent memory leak
	}
	public void AddDependency(Job dependency) {
		//set the dependency, must call ClearDependency(dependency) to remove it later from this job to prevent object leaks
		if (mDependencies == null) {
			mDependencies = new List<Job>();
		}
		// Adding the same job twice keeps one entry, so one ClearDependency call removes it.
		for (int i = 0, imax = mDependencies.Count; i < imax; i++) {
			if (mDependencies[i] == dependency) {
				return; //if it already exists, then return
			}
		}
		mDependencies.Add(dependency);
	}
	public void ClearDependency(Job dependency) {
		//clear the dependency, this is required if an dependency was set on the queue to prevent object leaks
		if (mDependencies != null) {
			for (int i = 0, imax = mDependencies.Count; i < imax; i++) {
				if (mDependencies[i] == dependency) {
					// Returns at once because the list holds no duplicates and removing shifts the
					// indexes.
					mDependencies.Remove(mDependencies[i]);
					return;
				}
			}
		}
	}
}

//a job that is given a work delegate (function which is built in a class that needs to run)
public class DelegateJob : Job {
	//the delegate function for a class that needs to run
	public delegate void DoWorkDelegate();
	//actual delegate reference for this class
	DoWorkDelegate mDelegate;
	//delegate should be set on construction of a class
	public DelegateJob(DoWorkDelegate workDelegate) {
		mDelegate = workDelegate;
	}
	//execute this class:  will be determined by queue if it is time to run this job or DoWork
	public override bool DoWork() {
		// mDelegate must be non-null; a null delegate throws here. This always reports success.
		mDelegate();
		return true; //the job executed successfully
	}
}

/// <summary>
/// Runs queued jobs (Job and DelegateJob above) on the main thread, a frame at a time:
/// each Update runs every job that has no open dependency; a job whose DoWork returns false stays
/// queued and runs again next frame. Lazily created singleton; PlatformCore initializes, updates and
/// shuts it down.
/// </summary>
public class JobQueue
{
    private static JobQueue s_Instance;

    private List<Job> mMainThreadJobs;

    public static JobQueue Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new JobQueue();

            return s_Instance;
        }
    }

    public bool Initialize()
    {
        mMainThreadJobs = new List<Job>();
        return true;
    }

    /// <summary>
    /// Queues job for the next Update; a highPriority job goes ahead of the jobs already waiting.
    /// </summary>
    public void AddMainThreadJob(Job job, bool highPriority)
    {
        if (mMainThreadJobs == null)
            Initialize();

        if (highPriority)
            mMainThreadJobs.Insert(0, job);
        else
            mMainThreadJobs.Add(job);
    }

    public void Update(float dTime)
    {
        if (mMainThreadJobs == null)
            return;

        RunReadyJobs();
    }

    /// <summary>
    /// Runs what can still run (so a pending save is written), then drops the rest.
    /// </summary>
    public void Shutdown()
    {
        if (mMainThreadJobs == null)
            return;

        RunReadyJobs();

        for (int i = 0; i < mMainThreadJobs.Count; i++)
            mMainThreadJobs[i].Destroy();
        mMainThreadJobs.Clear();
    }

    private void RunReadyJobs()
    {
        // Jobs queued while these run wait for the next frame.
        List<Job> jobs = new List<Job>(mMainThreadJobs);
        for (int i = 0; i < jobs.Count; i++)
        {
            Job job = jobs[i];
            if (job.HasDependency)
                continue;

            if (job.DoWork())
            {
                mMainThreadJobs.Remove(job);
                job.Destroy();
            }
        }
    }
}
