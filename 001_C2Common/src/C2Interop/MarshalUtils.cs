/*
 * Moves managed arrays to and from blocks of COM task memory, either as arrays of Unicode string
 * pointers or as arrays of structures. ArrayToPtr and PtrToArray pick a per-element marshaler by
 * UnmanagedType, and that marshaler writes, reads and frees each slot at ptr plus index times
 * element size. A block made by ArrayToPtr belongs to the caller, who frees it by passing it back
 * with a null array and the same size.
 */
using System;
using System.Runtime.InteropServices;

namespace C2Interop
{
    internal class MarshalUtils
    {
        /// <summary>
        /// Any old block in ptr is freed first, each element and then the whole block, so ptr and
        /// size must describe the previous allocation or ptr must be zero. The marshaler is fetched
        /// before that, so an unsupported type throws before anything is freed. Three strings in a
        /// 64-bit process give a 24-byte block of three pointers, each to its own string copy.
        /// </summary>
        public static void ArrayToPtr<T>(T[] array, UnmanagedType type, ref IntPtr ptr, ref int size)
        {
            ArrayElementMarshaler<T> marshaler = ArrayElementMarshaler<T>.Get(type);
            if (ptr != IntPtr.Zero)
            {
                for (int i = 0; i < size; i++)
                {
                    marshaler.FreeElem(ptr, i);
                }
                Marshal.FreeCoTaskMem(ptr);
            }
            if (array == null)
            {
                ptr = IntPtr.Zero;
                size = 0;
                return;
            }
            size = array.Length;
            ptr = Marshal.AllocCoTaskMem(marshaler.ElemSize * size);
            for (int i = 0; i < size; i++)
            {
                marshaler.WriteElem(ptr, i, array[i]);
            }
        }

        public static void ArrayToPtr<T>(T[] array, UnmanagedType type, ref IntPtr ptr, ref uint size)
        {
            int iSize = (int)size;
            ArrayToPtr<T>(array, type, ref ptr, ref iSize);
            size = (uint)iSize;
        }

        /// <summary>
        /// A zero pointer yields null rather than an empty array. Elements are copied into managed
        /// memory, and the native block is not freed.
        /// </summary>
        public static T[] PtrToArray<T>(UnmanagedType type, IntPtr ptr, int size)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            T[] array = new T[size];
            ArrayElementMarshaler<T> marshaler = ArrayElementMarshaler<T>.Get(type);
            for (int i = 0; i < size; i++)
            {
                array[i] = marshaler.ReadElem(ptr, i);
            }
            return array;
        }

        public static T[] PtrToArray<T>(UnmanagedType type, IntPtr ptr, uint size)
        {
            return PtrToArray<T>(type, ptr, (int)size);
        }

        public static T PtrToStructure<T>(IntPtr addr) where T : struct
        {
            return (T)Marshal.PtrToStructure(addr, typeof(T));
        }

        public MarshalUtils()
        {
        }

        private abstract class ArrayElementMarshaler<T>
        {
            public abstract int ElemSize { get; }

            public abstract void FreeElem(IntPtr ptr, int idx);

            public abstract void WriteElem(IntPtr ptr, int idx, T elem);

            public abstract T ReadElem(IntPtr ptr, int idx);

            /// <summary>
            /// The offset is ElemSize times idx, so with 8-byte elements index 2 lies 16 bytes past
            /// ptr.
            /// </summary>
            protected IntPtr GetElemPtr(IntPtr ptr, int idx)
            {
                return new IntPtr(ptr.ToInt64() + ElemSize * idx);
            }

            public static ArrayElementMarshaler<T> Get(UnmanagedType type)
            {
                switch (type)
                {
                    case UnmanagedType.LPWStr:
                        if (!typeof(T).Equals(typeof(string)))
                        {
                            throw new InvalidOperationException();
                        }
                        // The cast goes through object because the compiler cannot convert the
                        // string marshaler to ArrayElementMarshaler<T> for an open T.
                        return (ArrayElementMarshaler<T>)(object)new LPWStrArrayElementMarshaler();
                    case UnmanagedType.Struct:
                        if (!typeof(T).IsValueType)
                        {
                            throw new InvalidOperationException();
                        }
                        // The struct marshaler requires T : struct, which an unconstrained T
                        // cannot satisfy at compile time, so it is built by reflection after the
                        // IsValueType check.
                        return (ArrayElementMarshaler<T>)Activator.CreateInstance(typeof(StructArrayElementMarshaler<>).MakeGenericType(new Type[] { typeof(T) }));
                }
                throw new InvalidOperationException();
            }

            protected ArrayElementMarshaler()
            {
            }
        }

        private class StructArrayElementMarshaler<T> : ArrayElementMarshaler<T> where T : struct
        {
            public override int ElemSize
            {
                get { return Marshal.SizeOf(typeof(T)); }
            }

            public override void FreeElem(IntPtr ptr, int idx)
            {
                // Frees memory referenced by the structure's fields in that slot, not the slot
                // itself.
                Marshal.DestroyStructure(GetElemPtr(ptr, idx), typeof(T));
            }

            public override void WriteElem(IntPtr ptr, int idx, T elem)
            {
                // fDeleteOld is false because the slot is freshly allocated and holds nothing to
                // free.
                Marshal.StructureToPtr(elem, GetElemPtr(ptr, idx), false);
            }

            public override T ReadElem(IntPtr ptr, int idx)
            {
                return PtrToStructure<T>(GetElemPtr(ptr, idx));
            }

            public StructArrayElementMarshaler()
            {
            }
        }

        private class LPWStrArrayElementMarshaler : ArrayElementMarshaler<string>
        {
            public override int ElemSize
            {
                get { return IntPtr.Size; }
            }

            public override void FreeElem(IntPtr ptr, int idx)
            {
                Marshal.FreeCoTaskMem(Marshal.ReadIntPtr(GetElemPtr(ptr, idx)));
            }

            public override void WriteElem(IntPtr ptr, int idx, string elem)
            {
                // Each string gets its own task-memory copy, and the slot holds only its pointer.
                Marshal.WriteIntPtr(GetElemPtr(ptr, idx), Marshal.StringToCoTaskMemUni(elem));
            }

            public override string ReadElem(IntPtr ptr, int idx)
            {
                return Marshal.PtrToStringUni(Marshal.ReadIntPtr(GetElemPtr(ptr, idx)));
            }

            public LPWStrArrayElementMarshaler()
            {
            }
        }
    }
}
