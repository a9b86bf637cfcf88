/*
 * Reports warnings and failed checks in a Windows message box showing the source file and line of
 * the frame one level above the reporting method. Warnings only show the box. Assertions also
 * write to the Unity error log and then throw an Exception carrying the message, so execution
 * after a failed check stops. Overloads that take a condition do nothing when it holds and
 * otherwise forward to the unconditional versions.
 */
using System;
using System.Diagnostics;

public static class NDebug
{
    public static void MessageBox( string f_strTitle, string f_strMsg )
    {
        NUty.WinMessageBox( NUty.GetWindowHandle(), f_strMsg, f_strTitle, 0 );
    }

    public static void Warning( bool condition, string message )
    {
        if( !condition )
        {
            Warning( message );
        }
    }

    public static void Warning( string message )
    {
        // Frame 1 is the method that called this one, and true requests file info; without debug
        // symbols the file name is null and the line is 0.
        StackFrame stack_frame = new StackFrame( 1, true );
        string file_name = stack_frame.GetFileName();
        int line_number = stack_frame.GetFileLineNumber();
        string message_title = "Warning";
        string message_text = file_name + "(" + line_number + ") \n" + message;

        NUty.WinMessageBox( NUty.GetWindowHandle(), message_text, message_title, 0 );
    }


    public static void AssertNull( bool condition )
    {
        if( !condition )
        {
            StackFrame stack_frame = new StackFrame( 1, true );
            string file_name = stack_frame.GetFileName();
            int line_number = stack_frame.GetFileLineNumber();
            string message_title = "Error";
            string message_text = file_name + "(" + line_number + ") \nNullPointerException";

            // The failure is logged first, then shown in the box, then thrown, so it appears in
            // the Unity log, on screen, and to any catch further up the stack.
            UnityEngine.Debug.LogError( "NAssert! NullPointerException" );
            NUty.WinMessageBox( NUty.GetWindowHandle(), message_text, message_title, 0 );
            throw new Exception( "NullPointerException" );
        }
    }

    public static void Assert( bool condition, string message )
    {
        if( !condition )
        {
            StackFrame stack_frame = new StackFrame( 1, true );
            string file_name = stack_frame.GetFileName();
            int line_number = stack_frame.GetFileLineNumber();
            string message_title = "Error";
            string message_text = file_name + "(" + line_number + ") \n" + message;

            UnityEngine.Debug.LogError( "NAssert! " + message );
            NUty.WinMessageBox( NUty.GetWindowHandle(), message_text, message_title, 0 );
            throw new Exception( message );
        }
    }

    public static void Assert( bool condition )
    {
        if( !condition )
        {
            // The fixed Japanese text is the generic unknown-error message used when no message is
            // given.
            Assert( "不明なエラーが発生しました。" );
        }
    }

    public static void Assert( string message )
    {
        StackFrame stack_frame = new StackFrame( 1, true );
        string file_name = stack_frame.GetFileName();
        int line_number = stack_frame.GetFileLineNumber();
        string message_title = "Error";
        string message_text = file_name + "(" + line_number + ") \n" + message;

        UnityEngine.Debug.LogError( "NAssert! " + message );
        NUty.WinMessageBox( NUty.GetWindowHandle(), message_text, message_title, 0 );
        throw new Exception( message );
    }

    public static void Assert( bool condition, Func<string> getMessage )
    {
        if( !condition )
        {
            // The delegate is invoked only on failure, so costly message text is never built while
            // the condition holds.
            Assert( getMessage );
        }
    }

    public static void Assert( Func<string> getMessage )
    {
        StackFrame stack_frame = new StackFrame( 1, true );
        string file_name = stack_frame.GetFileName();
        int line_number = stack_frame.GetFileLineNumber();
        // The message is built after the frame is captured; if getMessage throws, that exception
        // propagates instead of the assertion's.
        string message = getMessage();
        string message_title = "Error";
        string message_text = file_name + "(" + line_number + ") \n" + message;

        UnityEngine.Debug.LogError( "NAssert! " + message );
        NUty.WinMessageBox( NUty.GetWindowHandle(), message_text, message_title, 0 );
        throw new Exception( message );
    }
}
