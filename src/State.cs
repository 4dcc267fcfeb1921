using System.Collections.Generic;

/// <summary>
/// A named SimpleFSM state; the jobs added to it are killed when it is left.
/// </summary>
public class State {
	public string name;
	private List<Job> jobs = new List<Job>();

	public State(string name) {
		this.name = name;
	}

	public void AddJob(Job job) {
		jobs.Add(job);
	}

	public void ClearJobs() {
		foreach (Job job in jobs) {
			job.Kill();
		}
		jobs.Clear();
	}
}
