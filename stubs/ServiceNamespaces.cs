// Stand-in for the service SDK namespaces that only `using` lines of the game name (no type of them is used).
namespace AdBuddizBindings { }
namespace gifTizBindings { }
namespace InAppBilling { }
namespace Com.AdBuddiz.Sdk { }
