/*
 * Type tags for binary JSON nodes, numbered 1 to 7; no tag uses 0.
 */
using UnityEngine;
using System;

namespace com.adjust.sdk
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
