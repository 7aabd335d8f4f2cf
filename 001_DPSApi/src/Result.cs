/*
 * Response body types. Result carries a validity flag, data, and error messages built from one
 * message or from all model-state errors. ErrorObject wraps one message, and ApiResponse<T> wraps
 * any payload under Data.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace DPSApi
{
    /// <summary>
    /// The answer body of the controllers: IsValid, the data, and the errors of an invalid request.
    /// </summary>
    public class Result
    {
        public bool IsValid { get; set; }
        public object JsonData { get; set; }
        /// <summary>
        /// Initialised here so Errors is never null and the message constructor can add to it.
        /// </summary>
        public List<ErrorObject> Errors { get; set; } = new List<ErrorObject>();

        public Result()
        {
        }

        public Result(bool isValid, object jsonData = null)
        {
            IsValid = isValid;
            JsonData = jsonData;
        }

        /// <summary>
        /// IsValid stays false here.
        /// </summary>
        public Result(string errorMessage)
        {
            Errors.Add(new ErrorObject(errorMessage));
        }

        public Result(ModelStateDictionary modelState)
        {
            // Flattens the errors of all fields into one list and drops the field names. Errors is
            // replaced, not appended to, and IsValid stays false.
            Errors = modelState.Values.SelectMany(v => v.Errors).Select(e => new ErrorObject(e.ErrorMessage)).ToList();
        }
    }

    public class ErrorObject
    {
        public string ErrorMessage { get; set; }

        public ErrorObject()
        {
        }

        public ErrorObject(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }

    public class ApiResponse<T>
    {
        public T Data { get; set; }

        public ApiResponse(T data)
        {
            Data = data;
        }
    }
}
