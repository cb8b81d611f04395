/*
 * Each member is a distinct power of two from 1 to 16384, so members can be combined with bitwise
 * OR; for example, NAME|AGE is 3.
 */
namespace TopDownEditor
{
    public enum InfoType
    {
        NAME=1,
        AGE=2,
        BIRTHDAY=4,
        LIKE_1=8,
        LIKE_2=16,
        LIKE_3=32,
        HATE_1=64,
        HATE_2=128,
        HATE_3=256,
        TRAIT_1=512,
        TRAIT_2=1024,
        TRAIT_3=2048,
        TIME=4096, 
        REPEAT=8192,
        TASK=16384
    }
}
