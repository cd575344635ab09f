/*
 * Record readers used by MapInfoData.MapBody. Each class matches one record kind of the map-info
 * file, and its FillData reads exactly one record starting at the reader's current position. Every
 * record begins with a position, a rotation, a 32-byte name field and an id. Triggers and
 * waypoints add further fields, which are read and mostly discarded so the reader ends at the
 * start of the next record. FillData returns true only when a non-empty name was read, and MapBody
 * keeps only those records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Network;
using Network.Messages;

namespace MapElement
{
    /// <summary>
    /// Keeps the position, the rotation's y component, the name, the id and the first argument
    /// list; everything else in a trigger record is read only to move past it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class TriggerData
    {
        public string m_name = string.Empty;
        public int m_id = -1;
        public float m_direction;
        public List<string> m_inArgs;

        public Vector3 m_pos = Vector3.zero;
        public string m_appendMsg = string.Empty;

        public bool FillData(System.IO.BinaryReader r, bool needReadName)
        {
            m_pos = MessageSerializer.Read_Vector3(r);
            Quaternion rot = MessageSerializer.Read_Quaternion(r);
            // Keeps the quaternion's raw y component without converting it to an angle.
            m_direction = rot.y;
            if (needReadName)
            {
                m_name = MessageSerializer.Read_StringFixSize(r, (ushort)32);
            }
            else
            {
                // Skipping 32 bytes stays in step with the stream only if the fixed-size name
                // takes 32 bytes there; m_name then stays empty, so this record reports false.
                r.BaseStream.Seek(32, SeekOrigin.Current);
            }

            m_id = MessageSerializer.Read_Int32(r);
            // The volume type decides which shape data closes the record, so it must be read
            // before that data.
            TriggerVolume.VolumeType volumeType = (TriggerVolume.VolumeType)MessageSerializer.Read_Int32(r);
            // Four fixed-size strings, two floats and an int are read and dropped; they must still
            // be consumed in this order to reach the string lists.
            MessageSerializer.Read_StringFixSize(r, (ushort)32);
            MessageSerializer.Read_StringFixSize(r, (ushort)32);
            MessageSerializer.Read_StringFixSize(r, (ushort)32);
            MessageSerializer.Read_StringFixSize(r, (ushort)32);
            MessageSerializer.Read_Single(r);
            MessageSerializer.Read_Single(r);
            MessageSerializer.Read_Int32(r);
            // The first string list is kept as m_inArgs; the second is read and discarded.
            m_inArgs = MessageSerializer.ReadList_String(r);
            MessageSerializer.ReadList_String(r);
            // Box records end with two vectors and sphere records with a vector and a float; any
            // other volume type has no shape data, so the record ends after the lists.
            switch (volumeType)
            {
                case TriggerVolume.VolumeType.Box:
                    MessageSerializer.Read_Vector3(r);
                    MessageSerializer.Read_Vector3(r);
                    break;
                case TriggerVolume.VolumeType.Sphere:
                    MessageSerializer.Read_Vector3(r);
                    MessageSerializer.Read_Single(r);
                    break;
            }
            // A nameless record returns false, but its bytes are consumed either way, so the next
            // record still starts in the right place.
            return !String.IsNullOrEmpty(m_name);
        }
    }

    /// <summary>
    /// NPC, spawn point and monster records share this short layout: position, rotation, 32-byte
    /// name and id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class NpcStubData
    {
        public string m_name = string.Empty;
        public int m_id = -1;
        public float m_direction;

        public Vector3 m_pos = Vector3.zero;
        public string m_appendMsg = string.Empty;

        public bool FillData(System.IO.BinaryReader r, bool needReadName)
        {
            m_pos = MessageSerializer.Read_Vector3(r);
            Quaternion rot = MessageSerializer.Read_Quaternion(r);
            m_direction = rot.y;
            if (needReadName)
            {
                m_name = MessageSerializer.Read_StringFixSize(r, (ushort)32);
            }
            else
            {
                r.BaseStream.Seek(32, SeekOrigin.Current);
            }

            m_id = MessageSerializer.Read_Int32(r);

            return !String.IsNullOrEmpty(m_name);
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class SpawnPointData
    {
        public string m_name = string.Empty;
        public int m_id = -1;
        public float m_direction;

        public Vector3 m_pos = Vector3.zero;
        public string m_appendMsg = string.Empty;

        public bool FillData(System.IO.BinaryReader r, bool needReadName)
        {
            m_pos = MessageSerializer.Read_Vector3(r);
            Quaternion rot = MessageSerializer.Read_Quaternion(r);
            m_direction = rot.y;
            if (needReadName)
            {
                m_name = MessageSerializer.Read_StringFixSize(r, (ushort)32);
            }
            else
            {
                r.BaseStream.Seek(32, SeekOrigin.Current);
            }

            m_id = MessageSerializer.Read_Int32(r);

            return !String.IsNullOrEmpty(m_name);
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class MonsterStubData
    {
        public string m_name = string.Empty;
        public int m_id = -1;
        public float m_direction;

        public Vector3 m_pos = Vector3.zero;
        public string m_appendMsg = string.Empty;

        public bool FillData(System.IO.BinaryReader r, bool needReadName)
        {
            m_pos = MessageSerializer.Read_Vector3(r);
            Quaternion rot = MessageSerializer.Read_Quaternion(r);
            m_direction = rot.y;
            if (needReadName)
            {
                m_name = MessageSerializer.Read_StringFixSize(r, (ushort)32);
            }
            else
            {
                r.BaseStream.Seek(32, SeekOrigin.Current);
            }

            m_id = MessageSerializer.Read_Int32(r);

            return !String.IsNullOrEmpty(m_name);
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WayPointData
    {
        public string m_name = string.Empty;
        public int m_id = -1;
        public float m_direction;

        public Vector3 m_pos = Vector3.zero;
        public string m_appendMsg = string.Empty;

        public bool FillData(System.IO.BinaryReader r, bool needReadName)
        {
            m_pos = MessageSerializer.Read_Vector3(r);
            Quaternion rot = MessageSerializer.Read_Quaternion(r);
            m_direction = rot.y;
            if (needReadName)
            {
                m_name = MessageSerializer.Read_StringFixSize(r, (ushort)32);
            }
            else
            {
                r.BaseStream.Seek(32, SeekOrigin.Current);
            }

            m_id = MessageSerializer.Read_Int32(r);
            // Each edge is one int that is read and dropped; a zero or negative count reads none.
            var edgeCount = MessageSerializer.Read_Int32(r);
            for (var i = 0; i < edgeCount; ++i)
                MessageSerializer.Read_Int32(r);
            // Only the path count is read; nothing after it is consumed by this method.
            var pathCount = MessageSerializer.Read_Int32(r);

            return !String.IsNullOrEmpty(m_name);
        }
    }
}
