/*
 * Static helpers that return a new array with items added or removed. Each copies the input into a
 * List<T>, changes the list and calls ToArray, so the caller's array is never modified. When
 * adding, a null input array counts as empty; Remove hands a null array back unchanged.
 */
using System.Collections.Generic;

namespace Daldevel.Utils
{
    public static class ArrayUtils
    {
        public static T[] AddRangeToArray<T>( T[] aArray, T[] aObjects )
        {
            List<T> lList;

            if( aArray == null )
                lList = new List<T>();
            else
                lList = new List<T>( aArray );

            // aObjects must not be null, because List.AddRange throws ArgumentNullException for a
            // null collection.
            lList.AddRange( aObjects );
            return lList.ToArray();
        }

        public static T[] AddToArray<T>(T[] aArray, T aObject)
        {
            List<T> lList;

            if (aArray == null)
                lList = new List<T>();
            else
                lList = new List<T>(aArray);
            
            lList.Add(aObject);
            return lList.ToArray();
        }

        public static T[] AddAtBeginingToArray<T>(T[] aArray, T aObject)
        {
            List<T> lList;

            if (aArray == null)
                lList = new List<T>();
            else
                lList = new List<T>(aArray);

            // For example, [2, 3] with 1 gives [1, 2, 3].
            lList.Insert( 0, aObject );

            return lList.ToArray();
        }


        public static T[] Remove<T>( T[] aArray, T aObject )
        {
            if( aArray == null )
                return aArray;

            List<T> lList = new List<T>( aArray );
            // Removes only the first element equal to aObject under default equality, so [1, 2, 1]
            // minus 1 gives [2, 1]. If nothing matches, the result is a copy with the same
            // contents.
            lList.Remove( aObject );
            return lList.ToArray();
        }
    }
}
