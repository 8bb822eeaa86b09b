/*
 * Carries a text protocol over a Photon TCP peer and surfaces replies as strings. Callers pass
 * '|'-separated commands to OpCustom, which sends most of them as Custom operations. Create, join
 * and server-switch commands instead set the isCreate/isJoining flags and room data. After each
 * connect, OnStatusChanged sends Authorization, and its successful response reads those flags to
 * send CreateRoom, send JoinRoom or report "Connected". Service must be called regularly, since
 * Photon delivers these listener callbacks from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ru.evrevex;
using ru.evrevex.nardi;
using ExitGames.Client.Photon;

namespace CustomServer{
	public class Client : IPhotonPeerListener
	{
		private bool isJoining = false;
		private bool isCreate = false;
        private bool switchServer = false;
        private string serverName = string.Empty;
        /// <summary>
        /// Default host address and application name, used only by the parameterless Connect.
        /// </summary>
        private string[] connectParams = new string[]{"192.168.88.39:4530", "Master"};
		private string status = string.Empty;
		private string id = string.Empty;
		private string roomId = string.Empty;
		/// <summary>
		/// Copy of the last CreateRoom command's parameters; CreateRoom reads Data[2] and Data[3]
		/// from it after the next authorization.
		/// </summary>
		private Dictionary<byte, object> createParams;
		/// <summary>
		/// Zero-based index from the command; JoinRoom sends it plus one.
		/// </summary>
		private int humanMultiplayerIndex = -1;
		/// <summary>
		/// Names for non-zero operation return codes, so failures log as names; an unlisted code
		/// logs as its number.
		/// </summary>
		private enum PhotonErrorCode : short
		{
			OperationDenied = -3,
			OperationInvalid = -2,
			InternalServerError = -1,
			InvalidAuthentication = 0x7FFF, // 32767
			GameIdAlreadyExists = 0x7FFE, // 32766
			GameFull = 0x7FFD, // 32765
			GameClosed = 0x7FFC, // 32764
			AlreadyMatched = 0x7FFB, // 32763
			ServerFull = 0x7FFA, // 32762
			UserBlocked = 0x7FF9, // 32761
			NoMatchFound = 0x7FF8, // 32760
			RedirectRepeat = 0x7FF7, // 32759
			GameIdNotExists = 0x7FF6, // 32758
			MaxCcuReached = 0x7FF5, // 32757
			InvalidRegion = 0x7FF4, // 32756
			CustomAuthenticationFailed = 0x7FF3, // 32755
		}
		public event NardiController.DChanged OnConnectStatusChanged;
		public event NardiController.DChanged OnDataReceived;
		/// <summary>
		/// The setter raises OnConnectStatusChanged with [status, serverName] on every assignment,
		/// even when the value is unchanged.
		/// </summary>
		public string Status {
			get {
				return status;
			}
			set {
				status = value;
                OnConnectStatusChanged(new object[]{
                    value,
                    serverName
                });
			}
		}

        private PhotonPeer peer;
		public Client (string id)
		{
			this.id = id;
            // TCP transport; this object receives every callback from the peer.
            peer = new PhotonPeer (this, ConnectionProtocol.Tcp);

			peer.DebugOut = DebugLevel.ALL;
			Debug.Log ("Client created");
		}

		#region NExtMG Client Commands
		/// <summary>
		/// Clears both flags, so the next authorization only reports "Connected".
		/// </summary>
		public void Connect ()
		{
			isCreate = false;
			isJoining = false;
			peer.Connect (connectParams [0], connectParams [1]);			
		}

		/// <summary>
		/// The flags are cleared only for the master server, which keeps a pending create or join
		/// alive when connecting to any other server.
		/// </summary>
		public void Connect (string host, string name)
		{
			serverName = name;
			if (name == MainSettings.MASTER) {
				isCreate = false;
				isJoining = false;
			}
			Debug.Log ("Client Connect");
			peer.Connect (host, name);			
		}

		public void Disconnect ()
		{
			peer.Disconnect ();
		}

		public void StopPhotonThread ()
		{
			peer.StopThread ();
		}

		public void Service ()
		{
			peer.Service ();
		}

		/// <summary>
		/// Example: "7|r1|0" splits to ["7","r1","0"], giving SubCode 7 and Data ["r1","0"]. An
		/// empty or all-'|' string throws in GetCustomParams.
		/// </summary>
		public void OpCustom (string args)
		{
			List<string> splArgs = GetSplitArgs (args);
			Dictionary<byte, object> cparams = this.GetCustomParams (splArgs);
            switchServer = false;
            // No return follows, so a CreateRoom command is saved here and then still sent as a
            // Custom operation at the end.
            if ((short)cparams [(byte)ParameterCode.SubCode] == (short)MolehillBGOperationCodes.CreateRoom){
				createParams = new Dictionary<byte, object> (cparams);
			}
			// Sends a DisconnectMessage operation; its success response is reported as "p".
			if ((short)cparams [(byte)ParameterCode.SubCode] == (short)MolehillBGOperationCodes.PrepareForSwitchingServer) {
				peer.OpCustom ((byte)OperationCode.DisconnectMessage, new Dictionary<byte, object> (), true);
				return;
			}
			// switchServer is set before disconnecting, so the resulting status change skips
			// analytics logging. The room is created only after the next connect and
			// authorization.
			if ((short)cparams [(byte)ParameterCode.SubCode] == (short)MolehillBGOperationCodes.SwitchServerAndCreateRoom) {
                switchServer = true;
				Disconnect ();
				isCreate = true;
				isJoining = false;
				roomId = ((string[])cparams [(byte)ParameterCode.Data]) [0];
				humanMultiplayerIndex = int.Parse (((string[])cparams [(byte)ParameterCode.Data]) [1]);
				return;
			}
            if ((short)cparams [(byte)ParameterCode.SubCode] == (short)MolehillBGOperationCodes.SwitchServerAndJoinRoom) {
                switchServer = true;
				Disconnect ();
				isJoining = true;
				isCreate = false;
				roomId = ((string[])cparams [(byte)ParameterCode.Data]) [0];
				humanMultiplayerIndex = int.Parse (((string[])cparams [(byte)ParameterCode.Data]) [1]);
				return;
			}
            // Sends nothing; the join request goes out only after the next successful
            // authorization.
            if ((short)cparams [(byte)ParameterCode.SubCode] == (short)MolehillBGOperationCodes.JoinRoom) {
				isJoining = true;
				isCreate = false;
				roomId = ((string[])cparams [(byte)ParameterCode.Data]) [0];
				humanMultiplayerIndex = int.Parse (((string[])cparams [(byte)ParameterCode.Data]) [1]);
				return;
			}
			peer.OpCustom ((byte)OperationCode.Custom, cparams, true);

		}
		#endregion

		#region IPhotonPeerListener implementation
        public void OnOperationResponse (OperationResponse operationResponse)
		{
			Debug.Log(string.Format("[OperationCode: {0}, ReturnCode: {1}]",operationResponse.OperationCode,operationResponse.ReturnCode));
			// Zero means success; any other value is handled as a PhotonErrorCode below.
			if(operationResponse.ReturnCode == 0)
			{
				switch (operationResponse.OperationCode) {
				case (byte)OperationCode.Authorization:
					// Create takes precedence over join; each flag is cleared only when its own
					// room operation succeeds.
					if (isCreate) {
						CreateRoom (roomId, createParams);
					} else if (isJoining) {
						JoinRoom (roomId, humanMultiplayerIndex);
					} else {
						Debug.Log (string.Format ("[OperationCode: {0}, ReturnCode: {1}]", operationResponse.OperationCode, operationResponse.ReturnCode));
						Status = "Connected";
					}
					break;
				case (byte)OperationCode.JoinRoom:
					isJoining = false;
					Status = "Connected";
                    // These fixed strings go through the same event as server data, so listeners
                    // parse them like any other reply.
                    OnDataReceived(new object[]{
                        "2|1|1"
                    });
					break;
				case (byte)OperationCode.CreateRoom:                
					isCreate = false;
					Status = "Connected";
                    OnDataReceived(new object[]{
                        "2|1|0"
                    });
					break;
				case (byte)OperationCode.Custom:
					OnCustomOperation (operationResponse);
					break;
                case (byte)OperationCode.DisconnectMessage:
                    OnDataReceived(new object[]{
                        "p"
                    });
                    break;
				default:
					break;
				}
			}
			else
			{
				Debug.LogError((PhotonErrorCode)operationResponse.ReturnCode);
                PhotonErrorCode errc = (PhotonErrorCode)operationResponse.ReturnCode;
				switch (errc) {
                // A missing room only clears the join flag and reports "4|0", leaving the
                // connection open.
                case PhotonErrorCode.GameIdNotExists:
					isJoining = false;
                    OnDataReceived(new object[]{
                        "4|0"
                    });
					break;
				// Any other failure, including a failed authorization, drops the connection.
				default:                    
					Disconnect ();
					break;
				}
			}
		}

        private void OnCustomOperation (ExitGames.Client.Photon.OperationResponse operationResponse)
		{
			short customCmdCode = (short)operationResponse.Parameters [(byte)ParameterCode.SubCode];
			Debug.Log (string.Format ("[CustomCmd: {0}]", customCmdCode));
			string resp = this.GetResponseArgs (operationResponse.Parameters);
            OnDataReceived(new object[]{
                resp
            });
        }

		public void OnStatusChanged (StatusCode statusCode)
		{
			Debug.Log ("OnStatusChanged: " + statusCode);
			switch (statusCode) {
			case StatusCode.Connect:
				// Each new connection authorizes first; room operations wait for that response.
				this.Authorization ();
				break;
			case StatusCode.TimeoutDisconnect:
			case StatusCode.DisconnectByServer:
			case StatusCode.DisconnectByServerUserLimit:
			case StatusCode.DisconnectByServerLogic:
			case StatusCode.Disconnect:
            default:
                // Analytics are skipped while switching servers, because OpCustom disconnected on
                // purpose.
                if (StaticHelpers.NetworkIsConnected && switchServer == false){
                        MainSettings.GA.LogEvent(new EventHitBuilder()
                                                 .SetEventCategory("Disconnect")
                                                 .SetEventValue((long)statusCode)
                                                 .SetEventAction(statusCode.ToString()));
                }
				// Every status except Connect ends here through the default branch, so any other
				// status sets "Disconnected".
				Status = "Disconnected";
				break;
			}
		}

		public void DebugReturn (DebugLevel level, string message)
		{
		}

		/// <summary>
		/// Only CUSTOM_DATA_RECEIVED events are forwarded; all other event codes are ignored.
		/// </summary>
		public void OnEvent (EventData eventData)
		{
			if (eventData.Code == (byte)EventCode.CUSTOM_DATA_RECEIVED) {
				string resp = this.GetResponseArgs (eventData.Parameters);
                OnDataReceived(new object[]{resp});
			}
		}		
		#endregion
		#region Private methods
		private void Authorization ()
		{
			Dictionary<byte, object> para = new Dictionary<byte, object> ();
			// The id passed to the constructor is the only authorization data.
			para [(byte)ParameterCode.TransmissionData] = id;
			Debug.Log ("Client Authorize");
			peer.OpCustom ((byte)OperationCode.Authorization, para, true);

		}

		private void CreateRoom (string roomName, Dictionary<byte, object> param)
		{
			Dictionary<byte, object> cparam = new Dictionary<byte, object> ();
			cparam [(byte)ParameterCode.RoomId] = roomName;
            System.Collections.Hashtable customProperties = new System.Collections.Hashtable();
            // Data[3] goes in as a string, while Data[2] is converted to a byte for the game type;
            // a value outside 0–255 throws.
            customProperties.Add("bet", ((string[])param[(byte)ParameterCode.Data])[3]);
            customProperties.Add("logicId", (int)LogicIDEnum.nardi);
            customProperties.Add(((byte)(ParameterCode.GameType)), Convert.ToByte(((string[])param[(byte)ParameterCode.Data])[2]));
            cparam[(byte)ParameterCode.Properties] = customProperties;
            peer.OpCustom((byte)OperationCode.CreateRoom, cparam, true);
		}

		private void JoinRoom (string roomName, int humanIndex)
		{
			Dictionary<byte, object> param = new Dictionary<byte, object> ();
			param [(byte)ParameterCode.RoomId] = roomName;
			// Example: a command index of 0 is sent as PlayerIndex 1.
			param [(byte)ParameterCode.PlayerIndex] = (humanIndex + 1);
			peer.OpCustom ((byte)OperationCode.JoinRoom, param, true);
		}

		private List<string> GetSplitArgs (string args)
		{
			char[] delimiterChars = {'|'};
			// RemoveEmptyEntries drops blank fields, so "5||a" yields ["5","a"] and later fields
			// shift left.
			return new List<string> (args.Split (delimiterChars, StringSplitOptions.RemoveEmptyEntries));
		}

		private Dictionary<byte, object> GetCustomParams (List<string> args)
		{
			Dictionary<byte, object> cparams = new Dictionary<byte, object> ();
			// A non-numeric or out-of-range first token throws here; the list loses it so Data
			// holds only the remaining fields.
			cparams [(byte)ParameterCode.SubCode] = Convert.ToInt16 (args [0]);
			args.RemoveAt (0);
			cparams [(byte)ParameterCode.Data] = args.ToArray ();
			return cparams;
		}

		private string GetResponseArgs (Dictionary<byte, object> parameters)
		{
			short cmd = (short)parameters [(byte)ParameterCode.SubCode];
			string[] data = ((string[])parameters [(byte)ParameterCode.Data]);
			// Rebuilds the wire format: SubCode 5 with Data ["a","b"] gives "5|a|b|" before
			// trimming.
			string resp = String.Format ("{0}|", cmd.ToString ());
			foreach (string dat in data) {
				resp += String.Format ("{0}|", dat);
			}
			// Removes the trailing '|'; with empty Data the result is just the code, such as "5".
			resp = resp.Substring (0, resp.Length - 1);
			return resp;
		}
		#endregion
	}
}
