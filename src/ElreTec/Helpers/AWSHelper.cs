/*
 * Wraps the AWS SDK S3 client. Each call builds a fresh client from the given region and key pair,
 * then either lists a bucket's objects or fetches one object by key. The GetObjectResponse goes
 * back to the caller, who reads its response stream.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;

namespace elretec.Helpers
{
    public class AWSHelper
    {
        public AmazonS3Client GetAWSS3Client(RegionEndpoint region, string accessKey, string secretKey)
        {
            var s3Client = new AmazonS3Client(accessKey, secretKey, region);    
            
            return s3Client;

        }

        public async Task<List<S3Object>?> GetS3Objects(RegionEndpoint region, string accessKey, string secretKey, string awsBucket)
        {
            var s3Client = GetAWSS3Client(region, accessKey, secretKey);

            var request = new Amazon.S3.Model.ListObjectsV2Request();
            request.BucketName = awsBucket;

            // Only the first page of results is read, because no continuation token is requested.
            // S3 caps a page at 1,000 keys by default.
            var response = await s3Client.ListObjectsV2Async(request);

            return response.S3Objects;
        }

        public async Task<GetObjectResponse> GetS3Object(RegionEndpoint region, string accessKey, string secretKey, string awsBucket, string awsPackage)
        {
            var s3Client = GetAWSS3Client(region, accessKey, secretKey);            

            var request = new Amazon.S3.Model.GetObjectRequest();
            request.BucketName = awsBucket;
            request.Key = awsPackage;

            var response = await s3Client.GetObjectAsync(request);

            return response;
        }
    }
}
