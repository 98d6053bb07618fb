// The achievements, a scene of their own loaded additively (by the end-of-match screen when it
// finds none, and by a level's AdditiveSceneLoader): a root kept across loads, and under it the
// tagged Achievements object with the list the HUD, Victory and EndMatch read.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildAchievements()
    {
        GameObject root = Build.Object("_Achievements", "AdditiveSceneRoot");
        Achievements achievements = Build.Object("Achievements", "Achievements", root.transform).AddComponent<Achievements>();
        achievements.speedKillDuration = 4;
        achievements.achievements = new List<Achievement>
        {
            Entry("slayer", Achievements.Counter.kills, 20),
            Entry("untouchable", Achievements.Counter.unhitKills, 10),
            Entry("showoff", Achievements.Counter.specialKills, 3),
            Entry("swift", Achievements.Counter.speedKills, 3),
            Entry("survivor", Achievements.Counter.finished, 1),
            Entry("purist", Achievements.Counter.finishedNoItem, 1),
        };
    }

    /// <summary>One achievement: translated by its id (name) and id + "expl" (description).</summary>
    static Achievement Entry(string id, Achievements.Counter counter, int value)
    {
        return new Achievement { _nameID = id, _descriptionID = id + "expl", counterType = counter, achieveValue = value,
            icon = Build.Texture("achievement_" + id, 32, 32) };
    }
}
