/*
 * Maps each geometry type to the player class that animates it, found by reflection, and creates
 * players on demand. The static constructor scans this assembly once, RegisterPlayers can add
 * further assemblies, and CreatePlayer looks up the geometry's exact runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public static class Geometry3DPlayerFactory
{
    private static readonly Dictionary<Type, Type> _playerTypes = new();

    static Geometry3DPlayerFactory()
    {
        RegisterDefaultPlayers();
    }
    public static void RegisterDefaultPlayers()
    {
        RegisterPlayers(Assembly.GetAssembly(typeof(Geometry3DPlayerFactory)));
    }

    public static void RegisterPlayers(Assembly assembly)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        var playerType = typeof(IGeometry3DPlayer);
        foreach (var playerTypeImpl in assembly
                     .GetTypes()
                     .Where(type => playerType.IsAssignableFrom(type) && !type.IsAbstract))
        {
            // Only classes deriving directly from Geometry3DPlayer<T> count; a subclass of a
            // concrete player is skipped because its base type is not the generic player.
            var baseType = playerTypeImpl.BaseType;

            if (baseType == null ||
                !baseType.IsGenericType ||
                baseType.GetGenericTypeDefinition() != typeof(Geometry3DPlayer<>))
            {
                continue;
            }

            var geometry3DType = baseType.GetGenericArguments().FirstOrDefault();

            // The first player found for a geometry type wins; later ones, including those from
            // other assemblies, are ignored.
            if (geometry3DType != null && !_playerTypes.ContainsKey(geometry3DType))
            {
                _playerTypes.Add(geometry3DType, playerTypeImpl);
            }
        }
    }

    public static IGeometry3DPlayer? CreatePlayer(GeometryVisual3D geometry)
    {
        if (geometry == null)
        {
            throw new ArgumentNullException(nameof(geometry));
        }

        var type = geometry.GetType();
        if (_playerTypes.ContainsKey(type))
        {
            // The player needs a public constructor that takes the geometry as its only argument.
            // A geometry subclass with no registration of its own gets null.
            return Activator.CreateInstance(_playerTypes[type], geometry) as IGeometry3DPlayer;
        }

        return null;
    }
}
