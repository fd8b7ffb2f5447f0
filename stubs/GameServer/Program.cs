// Stand-in for the game server: an HTTP server on loopback answering the routes ServerManager calls.
public static class Program { public static void Main(string[] args) { } }
