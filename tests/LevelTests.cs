using System.IO;
using Example;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void Explore()
    {
        var o = new StringWriter();
        Play.Level();
        o.Write(Program.Show());
        for (int i = 0; i < 6; i++) { Play.Wait(0.5f); o.Write(Program.Show()); }
        Play.Click("PlayerJump");
        for (int i = 0; i < 10; i++) { Play.Wait(0.1f); o.Write(Program.Show()); }
        Play.Click("PlayerDrop");
        for (int i = 0; i < 10; i++) { Play.Wait(0.2f); o.Write(Program.Show()); }
        File.WriteAllText("/tmp/explore.txt", o.ToString());
    }
}
