// Stand-in for Photon PUN: a player in a room (actor number, nick name).
public class PhotonPlayer {
	public int ID { get; internal set; }
	public string NickName { get; set; }
	public string name { get { return NickName; } set { NickName = value; } }
	public bool IsMasterClient { get { return PhotonNetwork.masterClient == this; } }

	internal PhotonPlayer(string nickName) {
		ID = -1;
		NickName = nickName;
	}
}
