/// <summary>
/// Network time for values of type T sent with a PhotonNetwork.time stamp.
/// </summary>
public class Timeline<T> {
	/// <summary>
	/// Seconds from now to timeStamp; negative for a stamp in the past.
	/// </summary>
	public double RelativeTime(double timeStamp) {
		return timeStamp - PhotonNetwork.time;
	}
}
