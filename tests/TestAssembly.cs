using Xunit;

// ObjectId.Validator is process-wide and the serializers set it, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
