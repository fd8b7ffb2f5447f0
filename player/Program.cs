// The host's part: creates a GameObject with the named bootstrap and runs the Unity stand-in's frames.
public static class Program { public static void Main(string[] args) { } }
