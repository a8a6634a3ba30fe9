using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void DamageLessDefenceIsTakenAndZeroHealthRaisesDeath()
    {
        Engine.Reset();
        GameObject go = new GameObject("Target");
        DefensiveStats stats = go.AddComponent<DefensiveStats>();
        Play.SetField(stats, "maxHealth", 20f);
        Play.SetField(stats, "def", 3f);
        Engine.Frame();
        float xp = -1;
        stats.OnDeathStatus += (s, e) => xp = e.xp;

        stats.ChangeHealth(10, false);
        Assert.Equal(13f, stats.GetHealth());
        stats.ChangeHealth(2, false);
        Assert.Equal(13f, stats.GetHealth());
        stats.ChangeHealth(16, false);
        Assert.Equal(0f, xp);
        Engine.Frame();
        Assert.True(go == null);
    }
}
