using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tsc1.Tests
{
    public class BundleTests
    {
        // Runs the real Main in a temporary project folder; stubs/ and node_modules/.bin must be on PATH.
        [Fact]
        public void BundlesListedFilesIntoRunnableAllJs()
        {
            var dir = Path.Combine(Path.GetTempPath(), "tsc1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "lib"));
            Directory.CreateDirectory(Path.Combine(dir, "build", "keep"));
            File.WriteAllText(Path.Combine(dir, "build", "old.js"), "old");
            File.WriteAllText(Path.Combine(dir, "tsc.txt"), "lib/*\r\n\r\nmain.ts\r\n");
            File.WriteAllText(Path.Combine(dir, "lib", "math.ts"), "export function add(a: number, b: number): number { return a + b; }\n");
            File.WriteAllText(Path.Combine(dir, "lib", "greet.ts"), "export default function greet(name: string): string { return \"Hi \" + name; }\n");
            File.WriteAllText(Path.Combine(dir, "main.ts"), "// This is important.\nimport greet from \"./lib/greet\";\nimport { add } from \"./lib/math\";\nconsole.log(greet(\"x\") + \" \" + add(2, 3));\n");

            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                typeof(MyUri).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }

            Assert.False(File.Exists(Path.Combine(dir, "build", "all.ts")));
            Assert.False(File.Exists(Path.Combine(dir, "build", "old.js")));
            Assert.True(Directory.Exists(Path.Combine(dir, "build", "keep")));

            var node = Process.Start(new ProcessStartInfo("node", Path.Combine(dir, "build", "all.js")) { RedirectStandardOutput = true });
            var output = node.StandardOutput.ReadToEnd();
            node.WaitForExit();
            Assert.Equal("Hi x 5\n", output);
            Directory.Delete(dir, true);
        }
    }

    public class MyUriTests
    {
        [Fact]
        public void ComparesBySegments()
        {
            Assert.True(new MyUri("/a/b").Equals(new MyUri("/a/b/")));
            Assert.False(new MyUri("/a/b").Equals(new MyUri("/a/c")));
            Assert.False(new MyUri("/a/b").Equals(new MyUri("/a/b/c")));
            Assert.Equal(new[] { "css", "site" }, new MyUri("/css/site").Segments);
        }

        [Theory]
        [InlineData("")]
        [InlineData("a/b")]
        [InlineData("/a//b")]
        [InlineData("/a b")]
        public void RejectsMalformedPaths(string raw)
        {
            Assert.ThrowsAny<Exception>(() => new MyUri(raw).Segments);
        }
    }
}
