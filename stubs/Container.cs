// Stand-in for DryIoc (not served here): the one call the program makes, Resolve<T>(), handed on
// to Microsoft.Extensions.DependencyInjection.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace DryIoc;

public interface IContainer
{
    T Resolve<T>();
}

public sealed class Container : IContainer
{
    private readonly IServiceProvider services;

    public Container(IServiceProvider services)
    {
        this.services = services;
    }

    public T Resolve<T>()
    {
        return services.GetRequiredService<T>();
    }
}
