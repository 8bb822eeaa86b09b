using UnityEngine;

public static partial class Scene
{
    /// <summary>
    /// The Bluetooth transport (the link stand-in is in stubs/Bluetooth); the result screen is
    /// EndScene's.
    /// </summary>
    static partial void BuildBluetooth()
    {
        GameObject bluetooth = new GameObject("Bluetooth");
        bluetooth.AddComponent<BluetoothComponent>();
        bluetooth.AddComponent<BluetoothAssigner>();
    }
}
