/*
 * Converts a GameObject hierarchy into a tree of SecurityElement XML nodes and back, using
 * reflection for component fields. SerializeTree walks the hierarchy through SerializeGameObject.
 * Transform and BoxCollider are packed into comma-separated "value" strings, and every other
 * component goes through Serialize, which emits primitive, enum, string, DateTime, collection or
 * nested-field nodes. DeserializeTree parses the file, and DeserializeGameObject rebuilds objects.
 * It creates components from their "valueType" attribute and assigns public fields by matching
 * each child element's tag through Deserialize. Every node's "type" attribute holds a DataType
 * name that both directions share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using Mono.Xml;

namespace MapElement
{
    /// <summary>
    /// 提供自定义产出资源序列化功能，生成效果类似Unity的prefab和场景数据
    /// 已支持Unity基础类型序列化（整型，浮点型，字符串，数组，list，dictionary）以及GameObject和Component序列化
    /// </summary>
    [ExecuteInEditMode]
    public class ObjectSerializer : MonoBehaviour
    {
        /// <summary>
        /// Member names are written as the "type" attribute and read back with a case-insensitive
        /// Enum.Parse, so renaming a member stops existing files from loading.
        /// </summary>
        private enum DataType
        {
            Object,
            Component,
            Transform,
            BoxCollider,
            Atom,
            Enum,
            String,
            DateTime,
            Decimal,
            NonAton,
            Array,
            List,
            Dictionary,
            LinkedList,
        }

        /// <summary>
        /// Logs and returns without saving when the root is null or the path is null or empty.
        /// </summary>
        public static void SerializeTree(GameObject aRoot, string aPath)
        {
            if (aRoot == null)
            {
                Common.ULogFile.sharedInstance.LogError("Serializer GameObject is Null!");
                return;
            }
            if (aPath == null || aPath.Length == 0)
            {
                Common.ULogFile.sharedInstance.LogError("Serializer save path is error!");
                return;
            }
            SecurityElement root = SerializeGameObject(aRoot);
            MonoXmlUtils.SaveXml(aPath, root);
        }

        /// <summary>
        /// Returns null for an empty path, for a file that yields no XML, or when any exception is
        /// thrown during loading, which is logged. The root node is expected to be an Object node.
        /// Passing a null parent makes the rebuilt object a scene root.
        /// </summary>
        public static GameObject DeserializeTree(string aPath)
        {
            if (string.IsNullOrEmpty(aPath))
                return null;

            try
            {
                SecurityParser parser = MonoXmlUtils.LoadXml(aPath);

                if ((parser == null) || (parser.ToXml() == null))
                    return null;

                return DeserializeGameObject(parser.ToXml(), null);
            }
            catch (Exception e)
            {
                Common.ULogFile.sharedInstance.LogError("Deserialize file: " + aPath + " failed!" + e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns null for an object without an ObjectSerializer, and the caller then drops it, so
        /// that object's whole subtree is left out. Component nodes come first, then child objects
        /// in sibling-index order. That order lets the loader apply a parent's Transform before its
        /// children are created.
        /// </summary>
        static SecurityElement SerializeGameObject(GameObject aObj)
        {
            if (aObj.GetComponent<ObjectSerializer>() == null)
                return null;
            SecurityElement root_SE = new SecurityElement(DataType.Object.ToString());
            
            SecurityElementEx.SetAttribute(root_SE, "type", DataType.Object.ToString());
            SecurityElementEx.SetAttribute(root_SE, "name", aObj.name);
            Component[] components = aObj.GetComponents<Component>();
            foreach (Component comp in components)
            {
                SecurityElement se = null;
                // The ObjectSerializer itself is never written; in edit mode the loader adds it
                // back to each rebuilt object.
                if (comp as ObjectSerializer)
                    se = null;
                else if (comp as Transform)
                    se = SerializeTransform(comp as Transform);
                else if (comp as BoxCollider)
                    se = SerializeBoxCollider(comp as BoxCollider);
                else
                    se = Serialize(comp);
                if (se != null)
                    root_SE.AddChild(se);
            }
            for (int i = 0; i < aObj.transform.childCount; i++)
            {
                SecurityElement child = SerializeGameObject(aObj.transform.GetChild(i).gameObject);
                if (child != null)
                    root_SE.AddChild(child);
            }
            return root_SE;
        }

        /// <summary>
        /// The tag is the field name, or "component" when called for a top-level component. The
        /// "type" and "valueType" attributes set here are placeholders that the branches below may
        /// overwrite. A null value gives no node, so on load that field keeps its default. The
        /// split is on the non-generic ICollection interface, which arrays, List and Dictionary
        /// implement.
        /// </summary>
        private static SecurityElement Serialize(object aObj, string aFieldName = "")
        {
            if (aObj == null)
            {
                return null;
            }
                

            Type t = aObj.GetType();
            Type tCollection = t.GetInterface("ICollection");
            SecurityElement root_SE = new SecurityElement(aFieldName.Length == 0 ? "component" : aFieldName);

            SecurityElementEx.SetAttribute(root_SE, "type", "unknown");
            SecurityElementEx.SetAttribute(root_SE, "valueType", t.FullName);

            if (tCollection != null)
            {
                SerializeCollection(aObj, aFieldName, root_SE);

            }
            else
            {
                SerializeNonCollection(aObj, aFieldName, root_SE);
            }
            return root_SE;
        }

        /// <summary>
        /// Primitives, enums, decimal and string store their text in "value" and keep valueType as
        /// the FullName, for example float 1.5 gives type="Atom", valueType="System.Single",
        /// value="1.5". DateTime uses the round-trip "o" format, which Deserialize parses with
        /// RoundtripKind.
        /// </summary>
        private static void SerializeNonCollection(object aObj, string aFieldName, SecurityElement aCurNode)
        {
            Type t = aObj.GetType();
            if (t.IsPrimitive)
            {
                SecurityElementEx.SetAttribute(aCurNode, "type", DataType.Atom.ToString());
                SecurityElementEx.SetAttribute(aCurNode, "value", Convert.ToString(aObj));
            }
            else if (t.IsEnum)
            {
                SecurityElementEx.SetAttribute(aCurNode, "type", DataType.Enum.ToString());
                SecurityElementEx.SetAttribute(aCurNode, "value", Convert.ToString(aObj));
            }
            else if (t == typeof(decimal))
            {
                SecurityElementEx.SetAttribute(aCurNode, "type", DataType.Decimal.ToString());
                SecurityElementEx.SetAttribute(aCurNode, "value", Convert.ToString(aObj));
            }
            else if (t == typeof(string))
            {
                SecurityElementEx.SetAttribute(aCurNode, "type", DataType.String.ToString());
                SecurityElementEx.SetAttribute(aCurNode, "value", Convert.ToString(aObj));
            }
            else if (t == typeof(DateTime))
            {
                SecurityElementEx.SetAttribute(aCurNode, "type", DataType.DateTime.ToString());
                DateTime dt = (DateTime)aObj;
                SecurityElementEx.SetAttribute(aCurNode, "value", dt.ToString("o", CultureInfo.InvariantCulture));
            }
            else
            {
                // A top-level object becomes a Component node and a nested one becomes NonAton.
                // The assembly-qualified name lets Type.GetType find the type on load even outside
                // the calling assembly.
                SecurityElementEx.SetAttribute(aCurNode, "type", aFieldName.Length == 0 ? DataType.Component.ToString() : DataType.NonAton.ToString());
                SecurityElementEx.SetAttribute(aCurNode, "valueType", t.AssemblyQualifiedName);
                // Only public instance fields are written, recursively, and fields marked
                // NonSerialized are skipped. Properties are not stored.
                FieldInfo[] fis = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetField | BindingFlags.SetField);
                for (int i = 0; i < fis.Length; i++)
                {
                    if (!fis[i].IsNotSerialized)
                    {
                        SecurityElement child = Serialize(fis[i].GetValue(aObj), fis[i].Name);
                        if (child != null)
                            aCurNode.AddChild(child);
                    }
                }
            }
        }

        /// <summary>
        /// Handles collection values. Dictionary entries are read through their Key and Value
        /// properties by reflection and written as alternating "key" and "value" children. A pair
        /// is dropped when either side gives no node, so DeserializeDictionary can pair each value
        /// with the key just before it.
        /// </summary>
        private static void SerializeCollection(object aObj, string aFieldName, SecurityElement aCurNode)
        {
            Type t = aObj.GetType();
            Type tList = t.GetInterface("IList");
            Type tDictionary = t.GetInterface("IDictionary");

            if (tDictionary != null)
            {
                SecurityElementEx.SetAttribute(aCurNode, "type", DataType.Dictionary.ToString());

                tDictionary.GetInterface("IEnumerable");
                IEnumerable ie = aObj as IEnumerable;
                int count = 0;
                foreach (object item in ie)
                {
                    Type itemType = item.GetType();
                    object key = itemType.GetProperty("Key").GetValue(item, null);
                    object value = itemType.GetProperty("Value").GetValue(item, null);

                    SecurityElement keyNode = Serialize(key, "key");
                    SecurityElement valueNode = Serialize(value, "value");
                    if (keyNode != null && valueNode != null)
                    {
                        aCurNode.AddChild(keyNode);
                        aCurNode.AddChild(valueNode);
                        count++;
                    }
                }
            }
            else
            {
                Type tEnumerable = t.GetInterface("IEnumerable");
                IEnumerable ie = aObj as IEnumerable;
                int count = 0;
                foreach (object item in ie)
                {
                    // Each element becomes an "item" child. Null elements give no node and are not
                    // counted.
                    SecurityElement child = Serialize(item, "item");
                    if (child != null)
                    {
                        aCurNode.AddChild(child);
                        count++;
                    }
                }

                // For an IList, arrays get type Array and everything else gets List, together with
                // the number of items written. For example, int[] {1,2} gives valueType
                // "System.Int32[]", count "2" and two Atom item children.
                if (tList != null)
                {
                    SecurityElementEx.SetAttribute(aCurNode, "type", t.BaseType == typeof(Array) ? DataType.Array.ToString() : DataType.List.ToString());
                    SecurityElementEx.SetAttribute(aCurNode, "count", count.ToString());
                }

                // Detected by type name. The type is switched to LinkedList and valueType to the
                // assembly-qualified name so that DeserializeLinkList can create it.
                if (t.FullName.Contains("LinkedList"))
                {
                    SecurityElementEx.SetAttribute(aCurNode, "valueType", t.AssemblyQualifiedName);
                    SecurityElementEx.SetAttribute(aCurNode, "type", DataType.LinkedList.ToString());
                }
            }
        }

        /// <summary>
        /// Stores world position and world rotation as seven invariant-culture numbers:
        /// x,y,z,qx,qy,qz,qw. Scale is not stored. Because the loader parents the new object before
        /// applying this node, writing world values restores the same placement.
        /// </summary>
        static SecurityElement SerializeTransform(Transform aTrans)
        {
            SecurityElement se = new SecurityElement("component");

            SecurityElementEx.SetAttribute(se, "type", DataType.Transform.ToString());
            SecurityElementEx.SetAttribute(se, "valueType", typeof(Transform).FullName);

            string value = aTrans.position.x.ToString(CultureInfo.InvariantCulture) + "," + aTrans.position.y.ToString(CultureInfo.InvariantCulture) + "," + aTrans.position.z.ToString(CultureInfo.InvariantCulture) + ",";
            value += aTrans.rotation.x.ToString(CultureInfo.InvariantCulture) + "," + aTrans.rotation.y.ToString(CultureInfo.InvariantCulture) + "," + aTrans.rotation.z.ToString(CultureInfo.InvariantCulture) + "," + aTrans.rotation.w.ToString(CultureInfo.InvariantCulture);

            SecurityElementEx.SetAttribute(se, "value", value);

            return se;
        }

        /// <summary>
        /// Stores isTrigger as "True" or "False", then the collider's center and size. That makes
        /// seven comma-separated values, matching the length check in DeserializeBoxCollider.
        /// </summary>
        static SecurityElement SerializeBoxCollider(BoxCollider aCollider)
        {
            SecurityElement se = new SecurityElement("component");

            SecurityElementEx.SetAttribute(se, "type", DataType.BoxCollider.ToString());
            SecurityElementEx.SetAttribute(se, "valueType", aCollider.GetType().FullName);

            string value = aCollider.isTrigger.ToString() + ",";
            value += aCollider.center.x.ToString(CultureInfo.InvariantCulture) + "," + aCollider.center.y.ToString(CultureInfo.InvariantCulture) + "," + aCollider.center.z.ToString(CultureInfo.InvariantCulture) + ",";
            value += aCollider.size.x.ToString(CultureInfo.InvariantCulture) + "," + aCollider.size.y.ToString(CultureInfo.InvariantCulture) + "," + aCollider.size.z.ToString(CultureInfo.InvariantCulture);
            SecurityElementEx.SetAttribute(se, "value", value);

            return se;
        }

        /// <summary>
        /// Transform and BoxCollider nodes modify aCurObject. Component nodes add a component to
        /// it. Object nodes create a new child GameObject. Only the Object case returns an object;
        /// every other case returns null.
        /// </summary>
        static GameObject DeserializeGameObject(SecurityElement se, GameObject aCurObject)
        {
            if (se == null)
            {
                return null;
            }

            DataType dataType = (DataType)Enum.Parse(typeof(DataType), se.Attribute("type"), true);

            switch (dataType)
            {
                case DataType.Transform:
                    DeserializeTransform(se, aCurObject);
                    break;
                case DataType.BoxCollider:
                    DeserializeBoxCollider(se, aCurObject);
                    break;
                // Requires a non-null aCurObject, so a Component node must sit inside an Object
                // node. Each child is deserialized and assigned to the public field whose name
                // equals its tag. Children with no such field are ignored.
                case DataType.Component:
                    {
                        Type t = GetComponentType(se.Attribute("valueType"));
                        Component comp = aCurObject.AddComponent(t);
                        if (se.Children != null && comp != null)
                        {
                            for (int i = 0; i < se.Children.Count; i++)
                            {
                                SecurityElement item = se.Children[i] as SecurityElement;
                                if (item != null)
                                {
                                    object obj = Deserialize(item);
                                    FieldInfo field = comp.GetType().GetField(item.Tag);
                                    if (field != null)
                                    {
                                        field.SetValue(comp, obj);
                                    }
                                }
                            }
                        }
                    }
                    break;
                // Sets the parent before reading children, so a Transform child sets world values
                // relative to the final hierarchy. In edit mode an ObjectSerializer is added, so
                // the rebuilt object can be saved again by SerializeGameObject.
                case DataType.Object:
                    {
                        GameObject go = new GameObject();
                        go.name = se.Attribute("name");
                        go.transform.parent = aCurObject == null ? null : aCurObject.transform;
                        if (!Application.isPlaying)
                        {
                            go.AddComponent<ObjectSerializer>();
                        }
                        if (se.Children != null)
                        {
                            for (int i = 0; i < se.Children.Count; i++)
                            {
                                SecurityElement item = se.Children[i] as SecurityElement;
                                if (item != null)
                                {
                                    DeserializeGameObject(item, go);
                                }
                            }
                        }
                        return go;
                    }
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Hand-rolled parser for the plain decimal text written above. It handles digits, one '.',
        /// and a '-' anywhere. Example: "-1.25" gives 1, then 0.2 and 0.05, so 1.25, which is
        /// negated to -1.25. Exponent forms such as "1E-05" are handed to float.Parse.
        /// </summary>
        static float ToSingle_Unsafe(string str)
        {
            if (str.IndexOf('E') >= 0 || str.IndexOf('e') >= 0)
                return float.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture);
            float parsedValue = 0;
            float placeValue = 0;
            bool isNegNumber = false;

            for (int i = 0; i < str.Length; i++)
            {
                char tempChar = str[i];

                if (tempChar == '-')
                {
                    isNegNumber = true;
                }
                else
                {
                    // Turns a digit character into 0–9 by subtracting 48, the code of '0'.
                    float tempNum = (float)str[i] - 48;
                    if (tempChar != '.')
                    {
                        // Before the '.', each digit shifts the value left one decimal place.
                        // After it, each digit adds its value times the current place value, which
                        // shrinks tenfold per digit.
                        if (placeValue == 0)
                        {
                            parsedValue = parsedValue * 10 + tempNum;
                        }
                        else
                        {
                            parsedValue += (tempNum * placeValue);
                            placeValue *= 0.1f;
                        }
                    }
                    else
                    {
                        placeValue = 0.1f;
                    }
                }
            }

            if (isNegNumber)
            {
                parsedValue *= -1;
            }

            return parsedValue;
        }

        /// <summary>
        /// Leaves the transform unchanged unless exactly seven values are present. The quaternion
        /// is built directly from the stored components.
        /// </summary>
        static void DeserializeTransform(SecurityElement se, GameObject aCurObject)
        {
            string[] values = se.Attribute("value").Split(',');
            if (values.Length == 7)
            {
                aCurObject.transform.position = new Vector3(ToSingle_Unsafe(values[0]), ToSingle_Unsafe(values[1]), ToSingle_Unsafe(values[2]));
                aCurObject.transform.rotation = new Quaternion(ToSingle_Unsafe(values[3]), ToSingle_Unsafe(values[4]), ToSingle_Unsafe(values[5]), ToSingle_Unsafe(values[6]));
            }
        }

        /// <summary>
        /// Reuses an existing BoxCollider or adds one. If the value does not split into seven
        /// parts, a newly added collider keeps its defaults.
        /// </summary>
        static void DeserializeBoxCollider(SecurityElement se, GameObject aCurObject)
        {
            BoxCollider collider = aCurObject.GetComponent<BoxCollider>();
            if (collider == null)
            {
                collider = aCurObject.AddComponent<BoxCollider>();
            }

            string[] values = se.Attribute("value").Split(',');
            if (values.Length == 7)
            {
                collider.isTrigger = Convert.ToBoolean(Convert.ToBoolean(values[0]));
                collider.center = new Vector3(ToSingle_Unsafe(values[1]), ToSingle_Unsafe(values[2]), ToSingle_Unsafe(values[3]));
                collider.size = new Vector3(ToSingle_Unsafe(values[4]), ToSingle_Unsafe(values[5]), ToSingle_Unsafe(values[6]));
            }
        }

        /// <summary>
        /// Rebuilds a field value from a node. Object, Component, Transform and BoxCollider nodes
        /// are not field values, so they fall through to null.
        /// </summary>
        static object Deserialize(SecurityElement se)
        {
            DataType dataType = (DataType)Enum.Parse(typeof(DataType), se.Attribute("type"), true);

            switch (dataType)
            {
                case DataType.Atom:
                    // valueType here is a FullName such as "System.Single", so Type.GetType
                    // resolves it without an assembly name for core library types. The text is
                    // converted with Convert.ChangeType.
                    return Convert.ChangeType(se.Attribute("value"), Type.GetType(se.Attribute("valueType")));
                case DataType.Enum:
                    return Enum.Parse(GetEnumType(se.Attribute("valueType")), se.Attribute("value"), true);
                case DataType.Decimal:
                    return Convert.ChangeType(se.Attribute("value"), Type.GetType(se.Attribute("valueType")));
                case DataType.String:
                    return se.Attribute("value");
                case DataType.DateTime:
                    return DateTime.Parse(se.Attribute("value"), null, DateTimeStyles.RoundtripKind);
                case DataType.NonAton:
                    // Creates the instance with its parameterless constructor from the
                    // assembly-qualified name. Each child is then deserialized and stored in the
                    // public field named by its tag.
                    object nonAtonObj = Activator.CreateInstance(Type.GetType(se.Attribute("valueType")));
                    for (int i = 0; se.Children != null && i < se.Children.Count; i++)
                    {
                        SecurityElement child = se.Children[i] as SecurityElement;
                        if (child != null)
                        {
                            object childObj = Deserialize(child);
                            FieldInfo fi = nonAtonObj.GetType().GetField(child.Tag);
                            if (fi != null)
                            {
                                fi.SetValue(nonAtonObj, childObj);
                            }
                        }
                    }
                    return nonAtonObj;
                case DataType.Array:
                    return DeserializeArray(se);
                case DataType.List:
                    return DeserializeList(se);
                case DataType.LinkedList:
                    return DeserializeLinkList(se);
                case DataType.Dictionary:
                    return DeserializeDictionary(se);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// The element type is taken from valueType up to the first '[': "System.Int32[]" gives
        /// "System.Int32". The array length comes from "count". Children fill indices 0, 1, … in
        /// document order.
        /// </summary>
        static object DeserializeArray(SecurityElement se)
        {
            string itemTypeString = se.Attribute("valueType");
            itemTypeString = itemTypeString.Substring(0, itemTypeString.IndexOf('['));
            string count = se.Attribute("count");
            Array array = Array.CreateInstance(Type.GetType(itemTypeString), Convert.ToInt32(count));
            int index = 0;
            if (se.Children != null)
            {
                for (int i = 0; i < se.Children.Count; i++)
                {
                    SecurityElement item = se.Children[i] as SecurityElement;
                    if (item != null)
                    {
                        object obj = Deserialize(item);
                        array.SetValue(obj, index);
                        index++;
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// Creates the list from valueType and calls its Add method once for each child, in
        /// document order.
        /// </summary>
        static object DeserializeList(SecurityElement se)
        {
            object list = Activator.CreateInstance(Type.GetType(se.Attribute("valueType")));
            MethodInfo addMethod = list.GetType().GetMethod("Add");
            if (se.Children != null)
            {
                for (int i = 0; i < se.Children.Count; i++)
                {
                    SecurityElement item = se.Children[i] as SecurityElement;
                    if (item != null)
                    {
                        object obj = Deserialize(item);
                        addMethod.Invoke(list, new object[] { obj });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Creates the list from the assembly-qualified valueType. For each child, it takes the
        /// first public method named AddLast and invokes it with the deserialized item.
        /// </summary>
        static object DeserializeLinkList(SecurityElement se)
        {
            string itemTypeString = se.Attribute("valueType");
            Type sType = Type.GetType(se.Attribute("valueType"));
            object list = Activator.CreateInstance(sType);
            if (se.Children != null)
            {
                for (int i = 0; i < se.Children.Count; i++)
                {
                    SecurityElement item = se.Children[i] as SecurityElement;
                    if (item != null)
                    {
                        object obj = Deserialize(item);

                        MethodInfo[] methods = list.GetType().GetMethods();
                        MethodInfo addLast = Array.Find(methods, mi => mi.Name == "AddLast");

                        addLast.Invoke(list, new object[] { obj });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Relies on the alternating order written by SerializeCollection. A "key" child stores a
        /// pending key, and any other child adds a pair with the most recent key. For example, key
        /// 1, value "a", key 2, value "b" gives {1:"a", 2:"b"}.
        /// </summary>
        static object DeserializeDictionary(SecurityElement se)
        {
            object dictionary = Activator.CreateInstance(Type.GetType(se.Attribute("valueType")));
            object keyObj = null;
            object valueObj = null;
            MethodInfo addMethod = dictionary.GetType().GetMethod("Add");
            if (se.Children != null)
            {
                for (int i = 0; i < se.Children.Count; i++)
                {
                    SecurityElement item = se.Children[i] as SecurityElement;
                    if (item != null)
                    {
                        if (item.Tag == "key")
                        {
                            keyObj = Deserialize(item);
                        }
                        else
                        {
                            valueObj = Deserialize(item);
                            addMethod.Invoke(dictionary, new object[] { keyObj, valueObj });
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// The listed map types are matched by prefix, so an assembly-qualified name such as
        /// "MapElement.NpcStub, SomeAssembly, …" maps to the type known to this code whatever
        /// assembly is named. Other names go to Type.GetType. A name that cannot be resolved is
        /// logged and returns null.
        /// </summary>
        static Type GetComponentType(string strType)
        {
            if (strType.StartsWith("MapElement.CollectionStub"))
            {
                return typeof(MapElement.CollectionStub);
            }
            if (strType.StartsWith("MapElement.DynamicBlocker"))
            {
                return typeof(MapElement.DynamicBlocker);
            }
            if (strType.StartsWith("MapElement.MonsterStub"))
            {
                return typeof(MapElement.MonsterStub);
            }
            if (strType.StartsWith("MapElement.NpcStub"))
            {
                return typeof(MapElement.NpcStub);
            }
            if (strType.StartsWith("MapElement.SpawnPoint"))
            {
                return typeof(MapElement.SpawnPoint);
            }
            if (strType.StartsWith("MapElement.TransferTrigger"))
            {
                return typeof(MapElement.TransferTrigger);
            }
            if (strType.StartsWith("MapElement.Trigger"))
            {
                return typeof(MapElement.Trigger);
            }
            if (strType.StartsWith("MapElement.UseableObjStub"))
            {
                return typeof(MapElement.UseableObjStub);
            }

            Type type = Type.GetType(strType);
            if (type == null)
            {
                Debug.LogError("GetComponentType is null:" + strType);
            }

            return type;
        }

        /// <summary>
        /// Enum valueType is a FullName without an assembly, and nested enums appear with '+', as
        /// in "MapElement.TriggerVolume+VolumeType". The listed ones are mapped by prefix; the rest
        /// go to Type.GetType and are logged when unresolved.
        /// </summary>
        static Type GetEnumType(string strType)
        {
            if (strType.StartsWith("MapElement.TriggerVolume+VolumeType"))
            {
                return typeof(MapElement.TriggerVolume.VolumeType);
            }
            if (strType.StartsWith("MapElement.TriggerType"))
            {
                return typeof(MapElement.TriggerType);
            }
            if (strType.StartsWith("MapElement.TransferTrigger+TransferType"))
            {
                return typeof(MapElement.TransferTrigger.TransferType);
            }
            if (strType.StartsWith("MapElement.DynamicBlocker+ModelType"))
            {
                return typeof(MapElement.DynamicBlocker.ModelType);
            }
            if (strType.StartsWith("UniScene.DyBlockType"))
            {
                return typeof(UniScene.DyBlockType);
            }
            if (strType.StartsWith("MapElement.TransferTrigger+TransferSubType"))
            {
                return typeof(MapElement.TransferTrigger.TransferSubType);
            }
            Type type = Type.GetType(strType);
            if (type == null)
            {
                Debug.LogError("GetEnumType is null:" + strType);
            }
            return type;
        }
    }
}
