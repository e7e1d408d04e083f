System.Console.WriteLine("TALLEMEX device stand-in: not ready yet");
