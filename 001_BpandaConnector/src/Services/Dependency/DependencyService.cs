/*
 * Maps each type to a creator function. A singleton returns the stored instance, a singleton
 * factory is invoked on every lookup, and a receiver factory gets the caller's receiver.
 */
using System;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;

public class DependencyService : IDependencyService
{
    private Dictionary<Type, Func<object?, object>> Registration { get; } = new();

    public void RegisterSingleton<T>(T service)
    {
        // Assigning through the indexer replaces any earlier entry for T, whichever Register
        // method made it.
        Registration[typeof(T)] = _ => service!;
    }

    public void RegisterSingletonFactory<T>(Func<T> factory)
    {
        Registration[typeof(T)] = _ => factory()!;
    }

    public void RegisterReceiverFactory<T>(Func<object, T?> factory)
    {
        Registration[typeof(T)] = receiver => factory(receiver)!;
    }

    public T? GetDependency<T>(object? receiver = null)
    {
        if (Registration.TryGetValue(typeof(T), out var creator))
            return (T?)creator(receiver);

        return default;
    }
}
