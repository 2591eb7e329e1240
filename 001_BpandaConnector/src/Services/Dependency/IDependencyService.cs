/*
 * Declares a container that registers singletons and factories and returns dependencies by type,
 * optionally per receiver object.
 */
using System;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;

public interface IDependencyService
{
    void RegisterSingleton<T>(T service);

    void RegisterSingletonFactory<T>(Func<T> factory);

    void RegisterReceiverFactory<T>(Func<object, T?> factory);

    T? GetDependency<T>(object? receiver = null);
}
