/*
 * Defines client-side exception types, a connection-specific subtype, a separate ISException, and
 * CBaseError, a plain error record holding a number, message and category. The exceptions only
 * pass message and inner exception to System.Exception, while CBaseError is not an exception and
 * shares no state with them.
 */
using System;

namespace Interfaces
{    
    public class ISClientException : Exception 
	{
        public ISClientException(string message)
			: base(message)
        { 
        }

        public ISClientException(string message, Exception inner)
			: base(message, inner)
        { 
        }	    
	}
    
    /// <summary>
    /// Derives from ISClientException, so a catch block for ISClientException also catches
    /// connection failures.
    /// </summary>
    public class ISClientConnectException : ISClientException
    {
	    public ISClientConnectException(string message) 
			: base(message)
	    { 
	    }
	
	    public ISClientConnectException(string message, Exception inner)
			: base(message, inner)
	    { 
	    }	
    }
    
    public class CBaseError  
    {
	    protected int m_Errno;
	    protected string m_Error; 	
	    protected ErrorCode m_Type;

	    /// <summary>
	    /// Leaves m_Error null and defaults the category to Information.
	    /// </summary>
	    public CBaseError(int Errno)
	    {
		    m_Errno = Errno;
		    m_Type = ErrorCode.Information; 
	    }

	    public CBaseError(int Errno, string Error, ErrorCode AType)
	    { 
		    m_Errno = Errno;
		    m_Error = Error; 	
		    m_Type  = AType;
	    }

        public CBaseError(int Errno, string Error)
        {
            m_Errno = Errno;
            m_Type  = ErrorCode.Information;
            m_Error = Error;
        }

	    ~CBaseError()
	    {
	    }

	    /// <summary>
	    /// Errno and Type are fixed at construction, and only Error has a setter.
	    /// </summary>
	    public int Errno 
	    { 
		    get 
		    {
			    return m_Errno;
		    }
	    }

	    public string Error 
	    { 
		    get 
		    {
			    return m_Error;
		    }
		    set
		    {
			    m_Error = value;
		    }

	    }

	    public ErrorCode Type 
	    {
		    get 
		    { 
			    return m_Type;
		    }
	    }
    }
    
    /// <summary>
    /// Derives directly from Exception, so handlers for ISClientException do not catch it.
    /// </summary>
    public class ISException : Exception 
	{
        public ISException(string message)
			: base(message)
        { 
        }

        public ISException(string message, Exception inner)
			: base(message, inner)
        { 
        }	    
	}
}
