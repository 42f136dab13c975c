/*
 * Calls NetThread_Generic.Initialize and then NetUdpSocket_Generic.Initialize, either directly
 * through the static Initialize or once when the component starts.
 */
using UnityEngine;
using System.Net.Sockets;

namespace EvvoVo
{
	public class EvvoVoInitialize : MonoBehaviour {
		public static void Initialize() { NetThread_Generic.Initialize(); NetUdpSocket_Generic.Initialize(); }
		void Start(){ Initialize(); }
	}
}
