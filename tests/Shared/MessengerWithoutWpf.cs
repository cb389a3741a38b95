using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Tests;

/// <summary>
/// The plug-ins register with the messenger through RegisterAll, whose generated lookup resolves every recipient type of
/// the plug-in assembly, WPF panels included; WPF can't be loaded here. This registers the plug-in's other classes
/// the way RegisterAll does without the generated code (one Register call per IRecipient interface).
/// </summary>
public static class MessengerWithoutWpf
{
    public static void Use(Assembly plugin)
    {
        var register = typeof(IMessengerExtensions).GetMethods().First(m => m.Name == nameof(IMessengerExtensions.Register)
            && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 2
            && m.GetParameters()[1].ParameterType.Name == "IRecipient`1");
        Action<IMessenger, object> registerAll = (messenger, recipient) =>
        {
            foreach (var type in recipient.GetType().GetInterfaces().Where(IsRecipient))
            {
                register.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { messenger, recipient });
            }
        };

        var table = (ConditionalWeakTable<Type, Action<IMessenger, object>>)typeof(IMessengerExtensions)
            .GetNestedType("DiscoveredRecipients", BindingFlags.NonPublic)
            .GetField("RegistrationMethods", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .GetValue(null);
        // Every class: RegisterAll on one that receives nothing (a ribbon button's view model) also looks up the generated code.
        foreach (var type in LoadableTypes(plugin).Where(t => t.IsClass))
        {
            table.Remove(type);
            table.Add(type, registerAll);
        }
    }

    private static bool IsRecipient(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IRecipient<>);

    private static Type[] LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null).ToArray();
        }
    }
}
