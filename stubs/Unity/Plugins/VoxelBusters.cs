// Stand-in for VoxelBusters' native plugins: network connectivity, read from the machine's own
// network interfaces.
using System;
using System.Net.NetworkInformation;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class NetworkConnectivity
    {
        public delegate void NetworkConnectivityChanged(bool isConnected);
        public static event NetworkConnectivityChanged NetworkConnectivityChangedEvent;

        public bool IsConnected { get; private set; }

        public void Initialise()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnAvailabilityChanged;
            NetworkChange.NetworkAvailabilityChanged += OnAvailabilityChanged;
            SetConnected(NetworkInterface.GetIsNetworkAvailable());
        }

        void OnAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e) { FrameLoop.Post(() => SetConnected(e.IsAvailable)); }

        void SetConnected(bool connected)
        {
            IsConnected = connected;
            NetworkConnectivityChangedEvent?.Invoke(connected);
        }
    }

    public static class NPBinding
    {
        public static readonly NetworkConnectivity NetworkConnectivity = new NetworkConnectivity();
    }
}
