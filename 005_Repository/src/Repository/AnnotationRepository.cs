/*
 * Stores slide annotations in a MongoDB collection through the generic repository base. The
 * queries find annotations by case study (through that case study's slide ids), by slide with an
 * optional label keyword, by bounding-box overlap, or by type. UpdateBySlide makes the stored set
 * for one slide match an incoming list, using UUID as the key. The Migrate methods go through
 * annotations in Skip/Take batches and save the recomputed bounds for those that have points.
 */
using log4net;
using Models;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Models.Request;
using MongoDB.Driver.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
	public class AnnotationRepository : GenericRepository<Annotation>, IAnnotationRepository
	{
		private readonly IDatabaseContext _context;
		private readonly ISlideRepository _slideRepository;
        public AnnotationRepository(IDatabaseContext context, ISlideRepository slideRepository) : base(context)
		{
			_context = context;
			_slideRepository = slideRepository;
		}

        /// <summary>
        /// The parameterless constructor builds its own context from the MongoConnectionString and
        /// MongoDatabase app settings, using a collection named "Annotation". _slideRepository
        /// stays null on this path.
        /// </summary>
        public AnnotationRepository()
        {
            _context = new DatabaseContext(ConfigurationManager.AppSettings["MongoConnectionString"].ToString(), ConfigurationManager.AppSettings["MongoDatabase"].ToString());
            Database = _context.Database;
            DbSet = Database.GetCollection<Annotation>(typeof(Annotation).Name);
        }

        public List<Annotation> GetByCaseStudy(string caseStudyId)
		{
			// The slide ids are fetched in a separate query first, and then used in a Contains
			// filter on SlideId.
			var listSlideId = _context.Slides.AsQueryable().Where(s => s.CaseStudyId.Equals(caseStudyId)).Select(t => t.Id).ToList();
			return GetQueryable().Where(t => listSlideId.Contains(t.SlideId)).ToList();
		}

		public List<Annotation> GetBySlide(string slideId)
		{
			var filter = Builders<Annotation>.Filter.Eq(t => t.SlideId, slideId);
			return Filter(filter);
		}

		public List<Annotation> GetBySlide(string slideId, string keyword)
		{
			var filterBySlide = Builders<Annotation>.Filter.Eq(t => t.SlideId, slideId);
			if (!string.IsNullOrEmpty(keyword))
			{
				// Label and keyword are both upper-cased, so the match ignores case.
				var filterByKeyword = Builders<Annotation>.Filter.Where(t => t.Label.ToUpper().Contains(keyword.ToUpper()));
				filterBySlide = Builders<Annotation>.Filter.And(filterByKeyword, filterBySlide);
			}
			return Filter(filterBySlide);
		}

		public List<AnnotationInfo> GetBySlideAndBoundary(string slideId, AnnotationBoundaryRequest annotationBoundary)
		{
			// An annotation is left out only when it lies entirely to one side of the box. Because
			// the comparisons are strict, touching edges still count: a box with MinX 0 and MaxX
			// 10 matches an annotation spanning MinX 10 to MaxX 20. Only the UUIDs are returned.
			return GetQueryable()
				.Where(t => t.SlideId == slideId && !(t.MaxX < annotationBoundary.MinX || t.MinX > annotationBoundary.MaxX || t.MaxY < annotationBoundary.MinY || t.MinY > annotationBoundary.MaxY))
				.Select(en => new AnnotationInfo { UUID = en.UUID }).ToList();
		}

		/// <summary>
		/// Incoming annotations whose UUID is already stored take the stored Id and are updated;
		/// the others are added. Stored annotations whose UUID is missing from the list are
		/// deleted. For example, stored {A,B} and incoming {B,C} updates B, adds C and deletes A.
		/// </summary>
		public int UpdateBySlide(string slideId, List<Annotation> listAnnotation)
		{
			List<Annotation> annotations = GetBySlide(slideId);
			foreach (var annotation in listAnnotation)
			{
				var exist = annotations.Find(s => s.UUID.Equals(annotation.UUID));
				if (exist == null)
				{
					Add(annotation);
				}
				else
				{
					annotation.Id = exist.Id;
					Update(annotation.Id, annotation);
				}
			}
			foreach(var annotation in annotations)
			{
				var exist = listAnnotation.Find(s => s.UUID.Equals(annotation.UUID));
				if(exist == null)
				{
					Delete(annotation);
				}
			}
			return 0;
		}

		public int CountGetBySlide(string slideId)
		{
			return GetQueryable().Where(t => t.SlideId == slideId).Count();
		}

		public List<string> GetSlideIds()
		{
			return GetQueryable().Select(t => t.SlideId).Distinct().ToList();
		}

		public List<Annotation> GetBySlideAndType(string slideId, string type)
		{
			return GetQueryable().Where(t => t.SlideId == slideId && t.Type == type).ToList();
		}

		public List<Annotation> GetNullBound()
		{
			return GetQueryable().Where(t => t.MaxX == null && t.MinX == null && t.MaxY == null && t.MinY == null && t.Type == "4").ToList();
		}

		public void MigrateMaxY()
		{
			// The total is counted once before the loop. The batches use Skip/Take with no
			// OrderBy, so they follow the server's default order.
			int total = GetQueryable().Count();
            int size = 100;
            int start = 0;

            while (start < total)
            { 
				var list = GetQueryable().Skip(start).Take(size).ToList();
				foreach (var annotation in list)
				{
					if (annotation.Points != null && annotation.Points.Count > 0)
					{
						annotation.UpdateMaxY();
						Update(annotation.Id, annotation);
					}
				}
				ILog log = LogManager.GetLogger("Migrate");
				log.Info($"Start {start} end {start + size}");
				start += size;
			}
			
		}
		/// <summary>
		/// The end of the range is clamped to the collection size. For example, start 80 and end
		/// 120 with 100 annotations gives rangeEnd 100, so the first batch takes Min(50, 20) = 20
		/// and the loop then stops.
		/// </summary>
		public void MigrateMaxYRange(int start, int end)
		{
			int total = GetQueryable().Count();
			int size = 50;
			int position = start;
			int rangeEnd = end > total ? total : end;

			while (position < rangeEnd)
			{ 
				var list = GetQueryable().Skip(position).Take(Math.Min(size, rangeEnd - position)).ToList();
				foreach (var annotation in list)
				{
					if (annotation.Points != null && annotation.Points.Count > 0)
					{
						annotation.UpdateMaxY();
						Update(annotation.Id, annotation);
					}
				}
				ILog log = LogManager.GetLogger("Migrate");
				log.Info($"Start {position} end {position + size}");
				position += size;
			}
		}

		/// <summary>
		/// Works like MigrateMaxY but only over one slide's annotations, in batches of 50, and
		/// calls UpdateMax instead of UpdateMaxY.
		/// </summary>
		public void MigrateMaxYBySlideId(string slideId)
        {
			var total = GetQueryable().Where(t => t.SlideId == slideId).Count();
			var size = 50;
			int start = 0;

			while (start < total)
			{ 
				var list = GetQueryable().Where(t => t.SlideId == slideId).Skip(start).Take(size).ToList();
				foreach (var annotation in list)
				{

					if (annotation.Points != null && annotation.Points.Count > 0)
					{
						annotation.UpdateMax();
						Update(annotation.Id, annotation);
					}
				}
				start += size;
			}
		}
	}
}
