/*
 * News categories numbered from 1: news, maintenance and update.
 */
using UnityEngine;

namespace Lambda
{
    public enum NEWSCATEGORY
    {
        NEWS = 1,
        MAINTENANCE = 2,
        UPDATE = 3,
    }
}
