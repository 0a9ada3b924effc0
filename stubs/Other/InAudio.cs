// Stand-in for the InAudio sound plug-in (an audio-device stand-in): nothing is heard; what would
// play is printed and recorded.
using System.Collections.Generic;
using UnityEngine;

public class InAudioNode : Object
{
    public InAudioNode(string name)
    {
        this.name = name;
    }
}

public class InMusicGroup : Object
{
    public InMusicGroup(string name)
    {
        this.name = name;
    }
}

public class AudioParameters
{
    public float Pitch { get; set; } = 1f;
}

public static class InAudio
{
    private static readonly List<string> _played = new List<string>();

    static InAudio()
    {
        EngineHost.OnReset += () => _played.Clear();
    }

    // Test hook: names of the sound nodes played since the last EngineHost.Reset, in order.
    public static IReadOnlyList<string> Played => _played;

    public static void Play(GameObject source, InAudioNode node, AudioParameters parameters = null)
    {
        if (node == null)
        {
            Debug.Log("InAudio: no node to play");
            return;
        }
        _played.Add(node.name);
        Debug.Log("InAudio: play " + node.name + (parameters != null ? " pitch " + parameters.Pitch : string.Empty));
    }

    public static class Music
    {
        static Music()
        {
            EngineHost.OnReset += () => Playing = null;
        }

        // Test hook: the music group playing now, or null when stopped or paused.
        public static string Playing { get; private set; }

        public static void Play(InMusicGroup group)
        {
            Playing = group == null ? null : group.name;
            Debug.Log("InAudio: music play " + Playing);
        }

        public static void Pause(InMusicGroup group)
        {
            if (group != null && Playing == group.name)
            {
                Playing = null;
            }
            Debug.Log("InAudio: music pause " + (group == null ? null : group.name));
        }

        public static void StopAll()
        {
            Playing = null;
            Debug.Log("InAudio: music stop all");
        }
    }
}
