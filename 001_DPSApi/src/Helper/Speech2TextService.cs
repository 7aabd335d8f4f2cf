/*
 * Turns an audio file into text in two steps. It first converts the file to MP3 by running an
 * external ffmpeg executable, writing the result beside the input. It then posts that MP3 as
 * multipart form data to the configured transcription endpoint with language "vi" and a fixed
 * model name, and returns the "text" field of the JSON reply. Any failure along the way yields an
 * empty string, so callers cannot tell an error from silent audio.
 */
using Microsoft.Extensions.Options;
using Repository;
using System;
using System.Diagnostics;
using System.IO;

using System.Net.Http;

using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Utilities;

namespace DPSApi.Helper
{
    public class Speech2TextService : ISpeech2TextService
    {
        private readonly HttpClient _httpClient;
        private readonly AppSettings _appSettings;

        public Speech2TextService(HttpClient httpClient, IOptions<AppSettings> appSettings)
        {
            _httpClient = httpClient;
            _appSettings = appSettings.Value;
        }

        public async Task<string> GetText(string audioFilePath)
        {
            try
            {
                // Convert to MP3
                string convertedAudioFile = audioFilePath + ".converted.mp3";
                await ConvertToMp3Async(audioFilePath, convertedAudioFile);
                string responseBody = await RequestTranscription(convertedAudioFile);
                var transcription = Newtonsoft.Json.JsonConvert.DeserializeObject<GroqTranscriptionResponse>(responseBody);
                return transcription.text;
            }
            catch (Exception)
            {
                // Reached on a missing input, an ffmpeg error, a non-success HTTP status, or a
                // null deserialization result.
                return "";
            }

        }

        private async Task<string> RequestTranscription(string convertedAudioFile)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, _appSettings.GroqTranscriptionAPI);
            // The key is sent on this request message rather than on the shared HttpClient's
            // default headers.
            request.Headers.Add("Authorization", $"Bearer {_appSettings.GroqTranscriptionKey}");

            var content = new MultipartFormDataContent();
            // The multipart file name is the full converted path, not just the file name.
            content.Add(new StreamContent(File.OpenRead(convertedAudioFile)), "file", convertedAudioFile);
            content.Add(new StringContent("vi"), "language");
            content.Add(new StringContent("whisper-large-v3-turbo"), "model");

            request.Content = content;

            var response = await _httpClient.SendAsync(request);
            // Throws HttpRequestException on a non-2xx status, which GetText turns into "".
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync();
        }

        private async Task ConvertToMp3Async(string inputFilePath, string outputFilePath)
        {
            if (!File.Exists(inputFilePath))
                throw new FileNotFoundException("File âm thanh đầu vào không tồn tại", inputFilePath);

            // FFMpegPath is the folder holding the executable, and the two are joined with a
            // backslash.
            var ffmpegPath = _appSettings.FFMpegPath + "\\ffmpeg";
            var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = ffmpegPath,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            // ArgumentList passes each value separately, so paths containing spaces need no
            // quoting. "-qscale:a 2" asks libmp3lame for a high-quality variable bitrate.
            process.StartInfo.ArgumentList.Add("-i");
            process.StartInfo.ArgumentList.Add(inputFilePath);
            process.StartInfo.ArgumentList.Add("-codec:a");
            process.StartInfo.ArgumentList.Add("libmp3lame");
            process.StartInfo.ArgumentList.Add("-qscale:a");
            process.StartInfo.ArgumentList.Add("2");
            process.StartInfo.ArgumentList.Add(outputFilePath);

            process.Start();
            // ffmpeg writes its progress to stderr. Reading that stream to the end before
            // WaitForExit keeps a full pipe from stalling the process, and the text is kept for
            // the error message.
            string error = await process.StandardError.ReadToEndAsync();
            process.WaitForExit();

            if (process.ExitCode != 0)
                throw new Exception("Error converting file to MP3: " + error);
        }
    }

    /// <summary>
    /// Shape of the transcription JSON reply; the lower-case property names match the JSON keys.
    /// </summary>
    public class GroqTranscriptionResponse
    {
        public string text { get; set; }
        public GroqId x_groq { get; set; }
    }

    public class GroqId
    {
        public string id { get; set; } = string.Empty;
    }
}
