/*
 * Contract for turning the audio file at a path into text asynchronously.
 */
using System.Threading.Tasks;

namespace DPSApi.Helper
{
    public interface ISpeech2TextService
    {
        Task<string> GetText(string audioFilePath);
    }
}
