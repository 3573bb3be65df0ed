/*
 * Holds one shared 136 KiB byte buffer as a static array.
 */
using System;

namespace lxnet
{
    class TmpBuf
    {
        public static Byte[] _buf = new Byte[136 * 1024];
    }
}
