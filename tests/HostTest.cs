using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time, each on a fresh host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class HostTest
{
    protected HostTest()
    {
        Host.reset();
    }
}
