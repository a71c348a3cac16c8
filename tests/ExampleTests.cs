using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;
using Fibonacci = Example.ConcurrentProcessingExample.Fibonacci;

namespace Tests
{
    public class ExampleTests
    {
        private const int Timeout = 120000;

        [Fact]
        public void Main_PrintsFifteenResultsInParallel_ThenTheSameInSeries()
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            MethodInfo main = typeof(Example.ConcurrentProcessingExample).Assembly.EntryPoint;
            Console.SetOut(output);
            try
            {
                Assert.True(Task.Run(() => main.Invoke(null, new object[] { new string[0] })).Wait(Timeout), "the example did not end in time");
            }
            finally
            {
                Console.SetOut(console);
            }

            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(33, lines.Length);
            Assert.StartsWith("Calculations Complete. Elapsed Time: ", lines[0]);
            Assert.Equal("Running the same calculation in series", lines[16]);
            Assert.StartsWith("Serial Calculations Complete. Elapsed Time: ", lines[17]);
            Assert.Equal(lines.Skip(1).Take(15), lines.Skip(18));
            Assert.All(lines.Skip(1).Take(15), line => Assert.Contains(" a fibonacci number", line));
        }
    }
}
