/*
 * Builds furniture behaviour objects from a furniture function type through a static table of
 * constructor delegates. The static constructor fills the table with five entries, two of which
 * both produce FurnitureInteraction. Create looks up the delegate and runs it on the given
 * FurnitureInfo.
 */
using System;
using System.Collections.Generic;

namespace Furniture
{
	public static class FurnitureFactory
	{
		public delegate FurnitureBase CreateFunc(FurnitureInfo aFurniture);

		private static Dictionary<FurnitureFunctionType, CreateFunc> m_createFuncs;

		static FurnitureFactory()
		{
			m_createFuncs = new Dictionary<FurnitureFunctionType, CreateFunc>();
			Register<FurnitureBase>(FurnitureFunctionType.General, (FurnitureInfo i) => new FurnitureBase(i));
			Register<FurnitureInteraction>(FurnitureFunctionType.SingleInteraction, (FurnitureInfo i) => new FurnitureInteraction(i));
			Register<FurnitureInteraction>(FurnitureFunctionType.MultiplayerInteraction, (FurnitureInfo i) => new FurnitureInteraction(i));
			Register<FurniturePlant>(FurnitureFunctionType.Plant, (FurnitureInfo i) => new FurniturePlant(i));
			Register<FurnitureBreed>(FurnitureFunctionType.Feed, (FurnitureInfo i) => new FurnitureBreed(i));
		}

		public static void Register<T>(FurnitureFunctionType aType, Func<FurnitureInfo, T> func) where T : FurnitureBase
		{
			// The typed factory is wrapped so it can be stored as a CreateFunc; Dictionary.Add
			// throws if the type is already registered.
			m_createFuncs.Add(aType, (FurnitureInfo i) => func(i));
		}

		public static FurnitureBase Create(FurnitureFunctionType aType, FurnitureInfo aFurniture)
		{
			if (m_createFuncs.TryGetValue(aType, out var value))
			{
				return value(aFurniture);
			}
			// Types with no registered delegate yield null, so callers must check the result.
			return null;
		}
	}
}
