/*
 * Delegate type for a handler that receives a PlayerData instance.
 */
using AudioCodecManager;
using TurboVUi;
using DSPUtility;

namespace PriroDex
{
    public delegate void OnSetAudioPropertiesDel(PlayerData playerData);
}
