/*
 * Question formats numbered from MultipleChoice at 1 through LongAnswer at 5.
 */
namespace LMS.Domain.Enums;

public enum QuestionType
{
    MultipleChoice = 1,
    TrueFalse,
    FillInTheBlank,
    ShortAnswer,
    LongAnswer,
}
