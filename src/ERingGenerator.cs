/*
 * Ring generator kinds, numbered 0 to 4 from RING_RANDOM; the enum is internal.
 */
namespace TalbeNor
{
    enum ERingGenerator
    {
        RING_RANDOM,
        RING_SINX,
        RING_SINY,
        RING_ALTERNATEX,
        RING_ALTERNATEY
    }
}
