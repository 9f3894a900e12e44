// Stand-ins for two audio libraries that src/ only imports (`using Tom.AudioCore;` in the boss states,
// `using DarkTonic.MasterAudio;` in PlayerPreview and RemoveEquippedChamDragContainer) without calling any of
// their members. A namespace exists only through a type, so each gets its main class, empty.
namespace Tom.AudioCore
{
    public static class AudioCore { }
}

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio { }
}
