/*
 * Bit flags that give each question a four-bit group, one bit per answer; for example, Q2A3 is
 * 0x40, which is bit 6.
 */
namespace TopDownEditor
{
    public enum IntroQuestionAnswers
    {
        Q1A1 = 0x1,
        Q1A2 = 0x2,
        Q1A3 = 0x4,
        Q1A4 = 0x8,
        Q2A1 = 0x10,
        Q2A2 = 0x20,
        Q2A3 = 0x40,
        Q2A4 = 0x80,
        Q3A1 = 0x100,
        Q3A2 = 0x200,
        Q3A3 = 0x400,
        Q3A4 = 0x800,
    }
}
