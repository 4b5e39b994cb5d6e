/*
 * Feedback channels with explicit values App 6, Web 7 and Pc 8; zero names no member.
 */
namespace Sytazo.Net.WebServices.Feedback;

public enum FeedbackChannel
{
    App = 6,
    Web = 7,
    Pc = 8
}
