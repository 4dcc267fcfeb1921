// Stand-in for the leaderboard plug-in's purchase namespace: nothing in it is called; this empty
// type only lets a using of the namespace resolve.
namespace AppAdvisory.iap;

public static class IapNamespace { }
