using System;
using System.Collections.Generic;

using Shared;
using FileLogLib;
using System.Timers;

namespace TurboVUi
{
	/// <summary>
	/// Holds one Patch per linked gateway endpoint for the current patch and fans call audio out to
	/// each of them.
	/// </summary>
	public class PatchManager
	{
		private Dictionary<TurboVUiEndPoint, Patch> patches = new Dictionary<TurboVUiEndPoint, Patch>();
		/// <summary>
		/// Every 3 seconds each patch is asked to reconnect, re-establishing any link that dropped.
		/// </summary>
		private Timer checkConnectionsTimer = new Timer( 3000 );
		private User gatewayUser;

		private string gatewayMAC = "";

        public ulong CurrentPatchId { get; private set; }

		public PatchManager( string gatewayMAC ) {
			this.gatewayMAC = gatewayMAC;
			checkConnectionsTimer.Elapsed += new ElapsedEventHandler( checkConnectionsTimer_Elapsed );
			checkConnectionsTimer.Start();
		}

		public bool IsPatching {
			get {
				return PatchConnections.Length > 0;
			}
		}

		#region Connections
		public TurboVUiEndPoint[] PatchConnections {
			get {
					List<TurboVUiEndPoint> list = new List<TurboVUiEndPoint>();
                    foreach (Patch p in patches.Values)
                    {
						list.Add( p.Ip );
					}
					return list.ToArray();
			}
		}

		/// <summary>
		/// Patch ID 0 is reserved for "no patch"; while a patch exists only the same ID may change
		/// it.
		/// </summary>
		public void UpdatePatch(ulong patchId, string[] connections) {
            if (patchId == 0) throw new Exception("Invalid patch Id: " + patchId);
            if (patches.Count > 0 && patchId != CurrentPatchId) 
                throw new Exception("A patch is already in progess.");
            //check against existing connections, no point in clearing them if
            //the new connections are the same as the old ones
			if( !NeedsUpdate( connections ) ) return;

			//clear out the old connections
			ClearAllPatches();

			//create new connections
			foreach( string conn in connections )
			{
				AddPatch( TurboVUiEndPoint.Parse( conn ), patchId );
			}

            // An empty connection list clears the patch, resetting CurrentPatchId to 0 so a
            // different ID may be used next.
            if (IsPatching)
                CurrentPatchId = patchId;
            else
                CurrentPatchId = 0;

			// Every patch gets the full list, including its own endpoint.
			foreach( Patch p in patches.Values )
			{
				p.UpdatePatch( patchId, connections );
			}
		}


		private bool NeedsUpdate( string[] newConnections )
		{
			//first check array length
			if( PatchConnections.Length != newConnections.Length ) return true;

			//then go down each new connection and check if there is an existing patch
			//if not noUpdateNeeded set to false and break
			foreach( string conn in newConnections )
			{
				if( !HasConnection( TurboVUiEndPoint.Parse( conn ) ) ) {
					return true;
				}
			}

			//at this point it is safe to assume there is no need for an update
			return false;
		}

		private bool HasConnection( TurboVUiEndPoint ep ) {
			foreach( TurboVUiEndPoint a in PatchConnections )
			{
				if( ep == a ) return true;
			}
			return false;
		}
		#endregion

		#region Patches

		private void AddPatch( TurboVUiEndPoint ip, ulong patchId ) {
			//lock so that the parent isn't modified by another thread
			//while its in the middle of the update
			lock( this ) {
				//don't create a connection if one already exists
				if( !patches.ContainsKey( ip ) ) {
					patches.Add( ip, new Patch( ip, patchId, gatewayMAC ) );
				}
			}
		}

		private void RemovePatch( TurboVUiEndPoint ip ) {
			//Lock the parent so it isn't modified while in the middle of 
			//the update
			lock( this ) {
				if( patches.ContainsKey( ip ) ) {
					Patch p = patches[ ip ];
					p.Dispose();
					patches.Remove( ip );
				}
			}
		}

		public void ClearAllPatches() {
			//Lock the parent so it isn't modified while in the middle of the clear
			lock( this ) {
				// Keys are copied first because RemovePatch changes the dictionary during the
				// loop.
				foreach( TurboVUiEndPoint ip in new List<TurboVUiEndPoint>( patches.Keys ) ) {
					RemovePatch( ip );
				}
			}
		}

		public void PatchCallBegin( AudioID aid ) {
			//see above for explination of this lock statement
			lock( this ) {
				foreach( Patch p in patches.Values ) {
					p.PatchCallBegin( aid );
				}
			}
		}

		public void PatchCallEnd() {
			//see above for explination of this lock statement
			lock( this ) {
				foreach( Patch p in patches.Values ) {
					p.PatchCallEnd();
				}
			}
		}

		public void PatchAudioData( AudioID aid, byte[] data ) {
			//see above for explination of this lock statement
			lock( this ) {
				foreach( Patch p in patches.Values ) {
					p.PatchAudioData( aid, data );
				}
			}
		}
		#endregion

		private void checkConnectionsTimer_Elapsed( Object sender, ElapsedEventArgs e ) {
			//Lock the parent's current patches, so they can't be modified
			//while re-establishing broken connections
			lock( this ) {
				foreach( Patch p in patches.Values ) {
					p.Connect();
				}
			}
		}
	}
}
