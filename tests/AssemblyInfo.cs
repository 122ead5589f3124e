using Xunit;

// The programs keep their database and settings in process-wide state (Database.DefaultProvider, App.config): run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
