using System.Collections.Generic;

/// <summary>
/// Runs queued jobs (see Job and DelegateJob in JobQueue.cs) on the main thread, a frame at a time:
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
