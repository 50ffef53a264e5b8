// Stands in for the SleekRender post-process renderer and the game's SleekUserSettings (no rendering: the state is kept).
using UnityEngine;

namespace SleekRender
{
    public class SleekRenderPostProcess : MonoBehaviour { }
}

public class SleekUserSettings : MonoBehaviour
{
    public bool vignette;
    public void SetVignette(bool on) { vignette = on; }
}
