// Forms keeps its state in statics: no test runs beside another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
