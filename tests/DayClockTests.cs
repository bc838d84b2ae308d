/*
 * Checks the day clock together with the vitals it drives. One inactive object holds a 4 s day,
 * the vitals, the component that links time to vitals and the time display; it is wired first,
 * then activated. The host then runs in 0.1 s frames, and the test checks the texts and vitals at
 * points across one day into the next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class DayClockTests : EngineTest
{
    private GameTimeController clock;
    private PlayerVitals vitals;
    private UITimeDisplay display;

    private void Build()
    {
        GameObject root = Node("Clock", null, false);
        clock = root.AddComponent<GameTimeController>();
        // A 4 s day makes 0.5 s one eighth of the day, which the bar shows as 0.125.
        clock.dayDuration = 4f;
        vitals = root.AddComponent<PlayerVitals>();
        var effects = root.AddComponent<TimeVitalsEffects>();
        effects.time = clock;
        effects.vitals = vitals;
        display = root.AddComponent<UITimeDisplay>();
        display.timeController = clock;
        display.dayText = Text("Day", root.transform);
        display.phaseText = Text("Phase", root.transform);
        display.clockText = Text("Time", root.transform);
        display.timeProgressBar = Node("Bar", root.transform).AddComponent<Slider>();
        root.SetActive(true);
    }

    [Fact]
    public void W14_TheDayRunsThroughItsPhasesAndChangesTheVitals()
    {
        Build();
        // At 0.5 s the display shows day 1, morning and 09:00, and stamina is still untouched.
        Host.Run(0.5f, 0.1f);
        Assert.Equal("Day 1", display.dayText.text);
        Assert.Equal("Morning", display.phaseText.text);
        Assert.Equal("09:00", display.clockText.text);
        Assert.Equal(0.125f, display.timeProgressBar.value, 3);
        Assert.Equal(0f, vitals.stamina);

        // At 2.5 s, five eighths of the day, the evening phase has begun and stamina has dropped
        // by 5.
        Host.Run(2f, 0.1f);
        Assert.Equal("Evening", display.phaseText.text);
        Assert.Equal(-5f, vitals.stamina, 3);

        // At about 4.05 s day 2 begins in the morning. Stamina holds at −5 and blood sugar has
        // risen by 5.
        Host.Run(1.55f, 0.1f);
        Assert.Equal("Day 2", display.dayText.text);
        Assert.Equal("Morning", display.phaseText.text);
        Assert.Equal(-5f, vitals.stamina, 3);
        Assert.Equal(5f, vitals.bloodSugar, 3);
    }
}
