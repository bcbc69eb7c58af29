/*
 * Runs Program.Main with console output captured and checks that it reports a gun clone held in
 * the active slot.
 */
using System;
using System.IO;
using Xunit;

public class ExampleTests : HostTest
{
    [Fact]
    public void dedicatedServerPicksUpTheGunForItsClient()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        try { Program.Main(); } finally { Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true }); }
        Assert.Contains("active slot holds gun(Clone)", output.ToString());
    }
}
