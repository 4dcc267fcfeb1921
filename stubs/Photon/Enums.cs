// Stand-in for Photon PUN: its enums (ClientState in the order a client passes through, as PhotonNetwork.connected reads it).
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer }

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joined, Leaving, Disconnected }

public enum CloudRegionCode { eu, us, asia }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }
