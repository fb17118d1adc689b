// Stand-in for Energy Bar Toolkit: a bar that holds its value, and the spawner that makes one.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public float ValueF = 1f;
}

namespace EnergyBarToolkit
{
    /// <summary>Makes its bar in Start, as a UI object of its own.</summary>
    public class EnergyBarSpawnerUGUI : MonoBehaviour
    {
        [System.NonSerialized] public EnergyBar instance;

        void Start()
        {
            instance = new GameObject(name + " bar").AddComponent<EnergyBar>();
        }
    }
}
